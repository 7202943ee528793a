/*
 * Image effect on a camera that draws a scan expanding from a world position. StartScanner sets
 * the origin and resets the distance, and Update grows the distance while scanning. OnRenderImage
 * passes both to EffectMaterial, then draws a full-screen quad that carries a ray to each
 * far-plane corner, so the shader can rebuild world positions from depth. Instance holds the copy
 * that ran Awake most recently.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ScannerEffectSystem : MonoBehaviour
{
    public static ScannerEffectSystem Instance;

    public Material EffectMaterial;
    public float ScanDistance;
    Vector3 ScannerOrigin;
    private Camera _camera;
    private bool _scanning;


    private void Awake()
    {
        Instance = this;

    }

    private void Update()
    {
        if (_scanning)
        {
            // Grows 5 units per second, so 2 s after StartScanner the scan reaches 10 units.
            ScanDistance += (Time.deltaTime * 5f);
        }
    }

    public void StartScanner(Vector3 position)
    {
        _scanning = true;
        ScanDistance = 0;
        ScannerOrigin = position;
    }
    void OnEnable()
    {
        _camera = GetComponent<Camera>();
        // Caches the camera that RaycastCornerBlit reads and turns on the depth texture the effect
        // material samples.
        _camera.depthTextureMode = DepthTextureMode.Depth;
    }

    void OnDisable()
    {
        // Pushing zero to the material stops it from keeping the last scan distance while this
        // effect is off.
        ScanDistance = 0;
        EffectMaterial.SetFloat("_ScanDistance", ScanDistance);
    }

    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        EffectMaterial.SetVector("_WorldSpaceScannerPos", ScannerOrigin);
        EffectMaterial.SetFloat("_ScanDistance", ScanDistance);

        RaycastCornerBlit(src, dst, EffectMaterial);
    }

    // Simple function for getting the Fustrum Corners. 
    void RaycastCornerBlit(RenderTexture source, RenderTexture dest, Material mat)
    {
        // Compute Frustum Corners
        float camFar = _camera.farClipPlane;
        float camFov = _camera.fieldOfView;
        float camAspect = _camera.aspect;

        float fovWHalf = camFov * 0.5f;

        // At unit distance along forward, toTop is half the view height and toRight is half the
        // width; a 60° field of view gives tan 30° ≈ 0.577, multiplied by aspect for the width.
        Vector3 toRight = _camera.transform.right * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = _camera.transform.up * Mathf.Tan(fovWHalf * Mathf.Deg2Rad);

        Vector3 topLeft = (_camera.transform.forward - toRight + toTop);
        // All four corner vectors have this same length by symmetry, so normalizing and rescaling
        // turns each one into its unit-distance vector times farClipPlane, which ends on the far
        // plane.
        float camScale = topLeft.magnitude * camFar;

        topLeft.Normalize();
        topLeft *= camScale;

        Vector3 topRight = (_camera.transform.forward + toRight + toTop);
        topRight.Normalize();
        topRight *= camScale;

        Vector3 bottomRight = (_camera.transform.forward + toRight - toTop);
        bottomRight.Normalize();
        bottomRight *= camScale;

        Vector3 bottomLeft = (_camera.transform.forward - toRight - toTop);
        bottomLeft.Normalize();
        bottomLeft *= camScale;

        // Custom Blit, encoding Frustum Corners as additional Texture Coordinates
        RenderTexture.active = dest;

        mat.SetTexture("_MainTex", source);

        GL.PushMatrix();
        GL.LoadOrtho(); // Note: z value of vertices don't make a difference because we are using ortho projection

        mat.SetPass(0);

        GL.Begin(GL.QUADS);

        // Texcoord 0 carries the screen UV and texcoord 1 the matching corner ray, so each pixel
        // gets a ray blended from the four corners.
        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        GL.MultiTexCoord(1, bottomLeft);
        GL.Vertex3(0.0f, 0.0f, 0.0f); // BL

        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.MultiTexCoord(1, bottomRight);
        GL.Vertex3(1.0f, 0.0f, 0.0f); // BR

        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.MultiTexCoord(1, topRight);
        GL.Vertex3(1.0f, 1.0f, 0.0f); // TR

        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.MultiTexCoord(1, topLeft);
        GL.Vertex3(0.0f, 1.0f, 0.0f); // TL

        GL.End();
        GL.PopMatrix();
    }
}
