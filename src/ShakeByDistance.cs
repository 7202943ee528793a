/*
 * Keeps a constant camera shake that grows as Player nears this object; with Distance 10 and
 * Player 4 units away the magnitude scale is 0.6, and at 10 or more it is 0.
 */
using UnityEngine;
using EZCameraShake;
public class ShakeByDistance : MonoBehaviour
{
    public GameObject Player;
    public float Distance = 10;
    private CameraShakeInstance _shakeInstance;

    private void Start()
    {
        _shakeInstance = CameraShaker.Instance.StartShake(2, 14, 0);
    }

    private void Update()
    {
        float distance = Vector3.Distance(Player.transform.position, transform.position);

        _shakeInstance.ScaleMagnitude = 1 - Mathf.Clamp01(distance / Distance);
    }
}
