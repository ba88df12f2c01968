// Stand-in for the game engine's Debug (UnityEngine): each log call prints one line on standard
// output; DrawLine draws nothing (there is no scene view here).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        /// <summary>Draws nothing: the engine shows the line in the editor's scene view only.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        /// <summary>Draws nothing: the engine shows the line in the editor's scene view only.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
