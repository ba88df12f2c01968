// Stand-in for the engine's Input: mouse, keys and buttons as the host feeds them, one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        // set by the host for the next frames
        internal static Vector2 s_hostMouse;
        internal static bool s_hostButton;
        internal static HashSet<KeyCode> s_hostKeys = new HashSet<KeyCode>();
        internal static HashSet<string> s_hostButtons = new HashSet<string>();

        // the current frame's state
        static Vector2 s_mouse;
        static bool s_button;
        static bool s_buttonBefore;
        static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static HashSet<string> s_buttonsDown = new HashSet<string>();

        // Screen pixels, y from the bottom.
        public static Vector3 mousePosition
        {
            get { return new Vector3(s_mouse.x, s_mouse.y, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_button;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_button && !s_buttonBefore;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_button && s_buttonBefore;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keysUp.Contains(key);
        }

        // The virtual buttons "Up", "Down", "Left", "Right".
        public static bool GetButtonDown(string buttonName)
        {
            return s_buttonsDown.Contains(buttonName);
        }

        // No touch screen here.
        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        // A key pressed for one frame is released the next one.
        internal static void BeginFrame()
        {
            s_mouse = s_hostMouse;
            s_buttonBefore = s_button;
            s_button = s_hostButton;
            s_keysUp = s_keysDown;
            s_keysDown = s_hostKeys;
            s_hostKeys = new HashSet<KeyCode>();
            s_buttonsDown = s_hostButtons;
            s_hostButtons = new HashSet<string>();
        }

        internal static void Reset()
        {
            s_hostMouse = s_mouse = Vector2.zero;
            s_hostButton = s_button = s_buttonBefore = false;
            s_hostKeys.Clear();
            s_hostButtons.Clear();
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_buttonsDown.Clear();
        }
    }
}
