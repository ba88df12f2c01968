// Stand-in for the game engine's Gizmos (UnityEngine): editor scene-view drawing. Nothing is drawn
// here; the colour and matrix settings are kept as the engine keeps them.
namespace UnityEngine
{
    public static class Gizmos
    {
        private static Color s_color = Color.white;
        private static Matrix4x4 s_matrix = Matrix4x4.identity;

        public static Color color { get { return s_color; } set { s_color = value; } }
        public static Matrix4x4 matrix { get { return s_matrix; } set { s_matrix = value; } }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }
}
