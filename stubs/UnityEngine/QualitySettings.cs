// Stand-in for the game engine's QualitySettings (UnityEngine): the vertical sync divider, which
// only the game's own frame-rate watch reads and raises (1 = every vertical blank, the default).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }
}
