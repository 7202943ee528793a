/*
 * Fades a sustained camera shake in over 1 second when a Player-tagged collider enters this
 * trigger, and out over 3 seconds when it leaves.
 */
using UnityEngine;
using EZCameraShake;
public class ShakeOnTrigger : MonoBehaviour
{
    private CameraShakeInstance _shakeInstance;

    private void Start()
    {
        _shakeInstance = CameraShaker.Instance.StartShake(2, 15, 2);
        // Faded out at once, so the shake starts silent.
        _shakeInstance.StartFadeOut(0);
        // Keeps the faded instance alive so it can be faded in again.
        _shakeInstance.DeleteOnInactive = false;
    }
    private void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            _shakeInstance.StartFadeIn(1);
        }
    }

    private void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            _shakeInstance.StartFadeOut(3);
        }
    }
}
