// Stand-in for the game engine's Touch (UnityEngine): one finger on the screen, as Input.touches
// lists them (position in pixels, y from the bottom).
namespace UnityEngine
{
    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }
}
