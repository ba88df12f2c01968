// Stand-in for the game engine's GL (UnityEngine): low-level drawing; there is no screen here, so
// clearing it does nothing.
namespace UnityEngine
{
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }
}
