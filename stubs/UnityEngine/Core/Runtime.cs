// Stand-in for UnityEngine.Time, Random, Debug, Application, QualitySettings and Screen.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_levelLoadTime;
        internal static int s_frameCount;
        internal static float s_deltaTime;

        public static float deltaTime => s_deltaTime;
        /// <summary>
        /// This stub has no timeScale, so unscaledDeltaTime always equals deltaTime, unlike Unity,
        /// where scaling time changes only deltaTime.
        /// </summary>
        public static float unscaledDeltaTime => s_deltaTime;
        /// <summary>
        /// The step is fixed at Unity's default of 0.02 and cannot be set here, unlike Unity, where
        /// fixedDeltaTime is settable.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
        public static int frameCount => s_frameCount;
    }

    // Unity's xorshift128 generator, seeded with InitState.
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed; s1 = s0 * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFFu) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return max > min ? min + (int)(Next() % (uint)(max - min)) : min - (int)(Next() % (uint)(min - max));
        }
        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
    }

    // Each call prints one line on standard output as it happens.
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is always reported as 1920 by 1080 here, unlike Unity, which reports the actual
        /// window or screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}
