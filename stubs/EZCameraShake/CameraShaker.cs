// Stand-in for EZCameraShake.CameraShaker: runs its shake instances each frame and drops finished ones; moves no camera.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public readonly List<CameraShakeInstance> ShakeInstances = new List<CameraShakeInstance>();

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            foreach (CameraShakeInstance shake in ShakeInstances) shake.Tick(Time.deltaTime);
            ShakeInstances.RemoveAll(s => s.DeleteOnInactive && s.CurrentState == CameraShakeState.Inactive);
        }

        // One shake that fades in, then straight out, and is dropped when done.
        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime);
            ShakeInstances.Add(shake);
            return shake;
        }

        // A shake that keeps going until told to fade out.
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness);
            shake.StartFadeIn(fadeInTime);
            ShakeInstances.Add(shake);
            return shake;
        }
    }
}
