// Stand-in for the game engine's Screen (UnityEngine): the screen size comes from the settings
// GAME_SCREEN_WIDTH / GAME_SCREEN_HEIGHT (environment variables, default 960 x 640).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return Setting("GAME_SCREEN_WIDTH", 960); } }
        public static int height { get { return Setting("GAME_SCREEN_HEIGHT", 640); } }

        private static int Setting(string name, int fallback)
        {
            int value;
            string text = Environment.GetEnvironmentVariable(name);
            if (text != null && int.TryParse(text.Trim(), out value) && value > 0) return value;
            return fallback;
        }
    }
}
