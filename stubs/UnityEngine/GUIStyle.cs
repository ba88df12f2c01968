// Stand-in for the game engine's GUIStyle (UnityEngine): the font size the game's GUI scaling
// copies and rescales.
namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
        }
    }
}
