// Stand-in for the game engine's Event (UnityEngine): the GUI event being processed; the frame loop
// sets Event.current to a Repaint event before it calls OnGUI.
namespace UnityEngine
{
    public class Event
    {
        public static Event current;

        public EventType type { get; set; }

        public Event()
        {
        }
    }
}
