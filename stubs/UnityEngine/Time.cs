// Stand-in for the engine's Time: a fixed 1/60 s step per frame, so that runs are repeatable.
namespace UnityEngine
{
    public sealed class Time
    {
        internal const double Step = 1.0 / 60.0;
        internal static int s_frameCount;
        internal static double s_levelLoadTime;

        internal static double Now
        {
            get { return s_frameCount * Step; }
        }

        public static float deltaTime
        {
            get { return (float)Step; }
        }

        public static float smoothDeltaTime
        {
            get { return (float)Step; }
        }

        public static float time
        {
            get { return (float)Now; }
        }

        public static float realtimeSinceStartup
        {
            // Unlike the engine, where this is wall-clock time that keeps running between frames,
            // here it always equals time: the frame count times 1/60 s.
            get { return (float)Now; }
        }

        public static int frameCount
        {
            get { return s_frameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(Now - s_levelLoadTime); }
        }
    }
}
