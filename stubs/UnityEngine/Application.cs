// Stand-in for the engine's Application: scene loading, quitting, and the platform as the settings describe it.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Application
    {
        internal static int s_loadedLevel;
        internal static string s_loadedLevelName = "";
        internal static int s_targetFrameRate = -1;

        // The scene is loaded at the end of the frame (at once when no frame is running).
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Engine.s_sceneNames.Count)
            {
                Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestLoad(index);
        }

        public static void LoadLevel(string name)
        {
            int index = Engine.s_sceneNames.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestLoad(index);
        }

        public static int loadedLevel
        {
            get { return s_loadedLevel; }
        }

        public static string loadedLevelName
        {
            get { return s_loadedLevelName; }
        }

        public static bool isLoadingLevel
        {
            get { return Engine.s_pendingLoad >= 0 || Engine.s_loading; }
        }

        // OnApplicationQuit to every script, then the host ends the run.
        public static void Quit()
        {
            Engine.Quit();
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                // Reachability depends only on whether GAME_SERVER_URL is set, not on the device's
                // network as in the engine.
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer here, whatever machine runs the code, where the engine reports
            // the platform it actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        // GAME_DATA_PATH, else ./data; the folder is created.
        public static string persistentDataPath
        {
            get { return Folder(Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "data"); }
        }

        // GAME_CACHE_PATH, else <data>/cache; the folder is created.
        public static string temporaryCachePath
        {
            get { return Folder(Environment.GetEnvironmentVariable("GAME_CACHE_PATH"), Path.Combine(persistentDataPath, "cache")); }
        }

        static string Folder(string setting, string fallback)
        {
            string path = Path.GetFullPath(string.IsNullOrEmpty(setting) ? fallback : setting);
            path = Path.TrimEndingDirectorySeparator(path);
            Directory.CreateDirectory(path);
            return path;
        }

        public static int targetFrameRate
        {
            get { return s_targetFrameRate; }
            set { s_targetFrameRate = value; }
        }
    }
}
