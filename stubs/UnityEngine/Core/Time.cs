// Stand-in for Unity's Time and Screen: values the frame loop and the host set.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1280 by 720 here, unlike Unity, which gives the real window
        /// size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }
}
