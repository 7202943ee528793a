/*
 * Each frame reads the saved overlay flag, flips and saves it when the 0 key goes down, and shows
 * the overlay only while the flag is 1.
 */
using UnityEngine;

public class ActivateControllerOverlay : MonoBehaviour
{
    public GameObject controllerOverlayObject;

    void Update()
    {
        int showOverlay = PlayerPrefs.GetInt("ShowControllerOverlay", 0);

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            showOverlay = showOverlay == 0 ? 1 : 0;
            PlayerPrefs.SetInt("ShowControllerOverlay", showOverlay);
        }

        controllerOverlayObject.SetActive(showOverlay == 1);
    }
}
