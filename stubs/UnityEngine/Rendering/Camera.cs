// Stand-in for UnityEngine.Camera: a perspective camera's settings and its world-to-viewport maths; renders nothing.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public DepthTextureMode depthTextureMode;

        float m_Aspect = -1f;

        /// <summary>Width over height; the screen's unless set.</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f); }
            set { m_Aspect = value; }
        }

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.isActiveAndEnabled)
                        continue;
                    if (c.CompareTag("MainCamera"))
                        return c;
                    if (any == null)
                        any = c;
                }
                return any;
            }
        }

        /// <summary>x, y in 0..1 across the view (0,0 bottom left), z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + 0.5f * local.x / (z * halfHeight * aspect), 0.5f + 0.5f * local.y / (z * halfHeight), local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }
    }
}
