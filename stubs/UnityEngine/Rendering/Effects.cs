// Stand-in for UnityEngine.Light, ParticleSystem, Gizmos and CanvasGroup: state holders that draw nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }

    /// <summary>Plays nothing; isPlaying follows Play and Stop.</summary>
    public class ParticleSystem : Component
    {
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
