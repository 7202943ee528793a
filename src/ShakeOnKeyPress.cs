/*
 * Plays one camera shake with the set magnitude, roughness and fade-out time, and no fade-in,
 * whenever Left Shift is pressed.
 */
using UnityEngine;
using EZCameraShake;

public class ShakeOnKeyPress : MonoBehaviour
{
    public float Magnitude = 2;
    public float Roughness = 10;
    public float FadeOutTime = 5;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            // Just make camera do a single shake
            CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0f, FadeOutTime);
        }
    }
}
