/*
 * Stand-in for the Unity engine (not Unity itself): time, screen, quality, profiler, batching and
 * small value types, and Engine.RunFrame, which runs one frame as Unity's player loop would.
 */
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Advances the frame count and delta time, calls each live MonoBehaviour's Start once and
        /// then its Update, then runs one OnGUI pass.
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            float now = Time.realtimeSinceStartup;
            // deltaTime is unscaled real time that ignores timeScale, unlike Unity, which scales
            // deltaTime by it.
            Time.deltaTime = Math.Max(now - Time._lastFrame, 1e-6f);
            Time._lastFrame = now;
            foreach (MonoBehaviour mb in MonoBehaviour._live.ToArray())
            {
                if (mb == null || !mb.enabled || !mb.gameObject.activeInHierarchy)
                    continue;
                if (!mb._started)
                {
                    mb._started = true;
                    mb.Invoke("Start");
                }
                mb.Invoke("Update");
            }
            // OnGUI runs once per frame here, unlike Unity, which calls it once per GUI event,
            // often several times a frame.
            GUI.BeginPass();
            foreach (MonoBehaviour mb in MonoBehaviour._live.ToArray())
                if (mb != null && mb.enabled && mb.gameObject.activeInHierarchy)
                    mb.Invoke("OnGUI");
            GUI.EndPass();
        }
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        internal static float _lastFrame;

        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;
        public static int frameCount { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum ScreenOrientation
    {
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        /// <summary>
        /// This is fixed at 3, unlike Unity, which returns the current quality level.
        /// </summary>
        public static int GetQualityLevel() => 3;
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
            Debug.Log("StaticBatchingUtility.Combine: " + staticBatchRoot.name);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().TotalCommittedBytes;
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
    }
}
