// Stand-in for EZCameraShake.CameraShakeInstance: one shake's magnitude with its fade in and fade out.
namespace EZCameraShake
{
    public enum CameraShakeState
    {
        FadingIn,
        FadingOut,
        Sustained,
        Inactive
    }

    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public float ScaleMagnitude = 1f;
        public bool DeleteOnInactive = true;

        float fade;
        float fadeInTime, fadeOutTime;
        bool sustain;

        // A shake held until StartFadeOut.
        public CameraShakeInstance(float magnitude, float roughness)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            sustain = true;
            DeleteOnInactive = false;
        }

        // A one-shot shake: fades in, then out.
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            this.fadeOutTime = fadeOutTime;
            if (fadeInTime > 0f)
            {
                sustain = true;
                this.fadeInTime = fadeInTime;
            }
            else
            {
                fade = 1f;
            }
        }

        public CameraShakeState CurrentState
        {
            get
            {
                if (sustain && fade < 1f) return CameraShakeState.FadingIn;
                if (!sustain && fade > 0f) return CameraShakeState.FadingOut;
                return sustain ? CameraShakeState.Sustained : CameraShakeState.Inactive;
            }
        }

        public void StartFadeIn(float fadeInTime)
        {
            if (fadeInTime <= 0f) fade = 1f;
            this.fadeInTime = fadeInTime;
            fadeOutTime = 0f;
            sustain = true;
        }

        public void StartFadeOut(float fadeOutTime)
        {
            if (fadeOutTime <= 0f) fade = 0f;
            this.fadeOutTime = fadeOutTime;
            fadeInTime = 0f;
            sustain = false;
        }

        /// <summary>
        /// Only moves the fade; EZCameraShake's per-frame update also returns a noise-based offset
        /// scaled by magnitude, roughness and fade, which this has none of.
        /// </summary>
        internal void Tick(float dt)
        {
            if (sustain && fade < 1f)
            {
                fade = fadeInTime > 0f ? System.Math.Min(1f, fade + dt / fadeInTime) : 1f;
                // A one-shot turns to its fade out once fully in.
                if (fade >= 1f && fadeOutTime > 0f) sustain = false;
            }
            else if (!sustain && fade > 0f)
            {
                fade = fadeOutTime > 0f ? System.Math.Max(0f, fade - dt / fadeOutTime) : 0f;
            }
        }
    }
}
