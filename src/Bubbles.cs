/*
 * Shows a picture-in-picture view of one player character when the local player moves away from
 * it, and pins that view to the screen edge while the character is off screen. Update measures the
 * distance between the two characters and switches the view on at 15 units or more and off below
 * that. It then turns the character's viewport position into an edge position for the background
 * and mask images. The bubble camera is a runtime copy made in Start that follows the character
 * from above. ShowCam, HideCam and the scaling code all read the shared showingCam flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Bubbles : MonoBehaviour
{
    [Header("Assign these prefabs in the Editor")]
    public Image backgroundImage;
    public RawImage bubbleMap;
    public Image maskImage;
    public RenderTexture textureRenderer;
    public PlayerCharacter player;
    public Camera bubbleCamera;
    [Header("Don't Touch Below")]
    public new Camera camera;

    /// <summary>
    /// Has to be assigned from outside; while it is null the distance stays 0 and the view is never
    /// shown.
    /// </summary>
    public PlayerCharacter localPlayer;
    bool showingCam;
    private Vector2 onScreenPos;

    // Start is called before the first frame update
    private void Start()
    {
        camera = Camera.main;
        player = FindObjectOfType<PlayerCharacter>();
        // Replaces the prefab reference with a scene copy, so every later SetActive and position
        // call acts on that copy.
        bubbleCamera = Instantiate(bubbleCamera);

        // showingCam starts false, so the view begins hidden.
        backgroundImage.gameObject.SetActive(showingCam);
        backgroundImage.color = player.playerIdColors[player.playerData.ColorId];
        maskImage.gameObject.SetActive(showingCam);
        bubbleCamera.gameObject.SetActive(showingCam);
    }

    private Vector3 screenPosition;
    private float max;
    private float distance;

    // Update is called once per frame
    private void Update()
    {
        if (localPlayer)
        {

            distance = CalculateDistance();
            if (distance >= 15 && !showingCam)
            {
                // Show cam if local player is far away
                ShowCam();
            }
            else if (distance < 15 && showingCam)
            {
                // Hide cam if local player returns
                StartCoroutine(HideCam());
            }
        }

        if (showingCam)
        {
            // Upgrading cam size based on distance
            if (backgroundImage.transform.localScale.x < 1)
            {
                // Grows the bubble with distance until its x scale reaches 1, then stops resizing
                // it; at distance 40 the scale is 0.85 + 40/800 = 0.9.
                backgroundImage.transform.localScale = new Vector3(0.85f + (distance / 800), 0.85f + (distance / 800), 1);
            }
        }


        if (player)
        {
            screenPosition = camera.WorldToViewportPoint(player.transform.position);
        }

        // The middle 80 percent of the viewport counts as on screen, and the edge placement below
        // is skipped.
        if (screenPosition.x >= 0.1f && screenPosition.x <= 0.9f && screenPosition.y >= 0.1f && screenPosition.y <= 0.9f)
        {
            Debug.Log("already on screen, don't bother with the rest!");
            return;
        }

        Debug.Log("Left screen");

        // Recentres the viewport point so the screen centre is 0 and the edges are -1 and 1.
        onScreenPos = new Vector2(screenPosition.x - 0.5f, screenPosition.y - 0.5f) * 2;

        // max cannot be 0 here, because only the screen centre gives 0 and that case already
        // returned above.
        max = Mathf.Max(Mathf.Abs(onScreenPos.x), Mathf.Abs(onScreenPos.y));

        // Dividing by max times 3.5 puts the larger axis at plus or minus 0.286 before 0.5 is
        // added back; viewport (1.2, 0.5) becomes (1.4, 0), then (0.786, 0.5).
        onScreenPos = (onScreenPos / (max * 3.5f)) + new Vector2(0.5f, 0.5f);

        backgroundImage.transform.position = camera.ViewportToScreenPoint(onScreenPos);
        maskImage.transform.position = camera.ViewportToScreenPoint(onScreenPos);

        Debug.Log(onScreenPos);
        UpdateCameraPosition();
    }

    void ShowCam()
    {
        showingCam = true;

        LeanTween.rotateZ(maskImage.gameObject, 30, 0.5f).setEasePunch().setLoopOnce();
        maskImage.transform.localRotation = Quaternion.identity;
        backgroundImage.gameObject.SetActive(showingCam);
        maskImage.gameObject.SetActive(showingCam);
        bubbleCamera.gameObject.SetActive(showingCam);
    }

    IEnumerator HideCam()
    {

        // Blows this object's scale up to 15 over 0.03 seconds before the view is hidden.
        LeanTween.value(gameObject, new Vector3(transform.localScale.x, transform.localScale.y), new Vector3(15, 15), 0.03f).setOnUpdate((Vector3 val) =>
        {
            transform.localScale = new Vector3(val.x, val.y, transform.localScale.z);
        });

        yield return new WaitForSeconds(0.03f);
        showingCam = false;

        // Resets the scale after the tween, so the next showing starts from 2.5.
        transform.localScale = new Vector3(2.5f, 2.5f, 1f);
        backgroundImage.gameObject.SetActive(showingCam);
        maskImage.gameObject.SetActive(showingCam);
        bubbleCamera.gameObject.SetActive(showingCam);
    }

    /// <summary>
    /// Euclidean distance between the two characters, computed component by component.
    /// </summary>
    private float CalculateDistance()
    {
        Vector3 relativePos;
        float distance, square;

        relativePos.x = player.transform.position.x - localPlayer.transform.position.x;
        relativePos.y = player.transform.position.y - localPlayer.transform.position.y;
        relativePos.z = player.transform.position.z - localPlayer.transform.position.z;

        square = relativePos.x * relativePos.x + relativePos.y * relativePos.y + relativePos.z * relativePos.z;

        distance = (Mathf.Sqrt(square));

        return distance;
    }

    void UpdateCameraPosition()
    {
        // Keeps the bubble camera at height 8, offset 2 units back on x and z from the character.
        bubbleCamera.transform.position = new Vector3(player.transform.position.x - 2f, 8, player.transform.position.z - 2f);
    }

}
