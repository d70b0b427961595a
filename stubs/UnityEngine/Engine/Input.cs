// Stand-in for UnityEngine's Input and KeyCode: key, mouse button and pointer state kept in tables that the host sets; the pointer's move of a frame gives the mouse axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, BackQuote = 96,
        A = 97, D = 100, S = 115, T = 116, W = 119,
        Keypad1 = 257, Keypad2 = 258, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F10 = 291, LeftControl = 306, LeftAlt = 308, Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();

        static Vector3 moved;
        static int movedFrame = int.MinValue;

        public static Vector3 mousePosition { get; private set; }

        // The pointer's move during this frame (what the engine's "Mouse X" and "Mouse Y" axes read).
        internal static Vector3 MouseDelta { get { lock (held) return movedFrame == Time.frameCount ? moved : Vector3.zero; } }

        public static bool GetKey(KeyCode key) { lock (held) return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return InThisFrame(downFrame, key); }
        public static bool GetKeyUp(KeyCode key) { return InThisFrame(upFrame, key); }

        // Button 0 is the left button (KeyCode.Mouse0), 1 the right, 2 the middle.
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        static bool InThisFrame(Dictionary<KeyCode, int> frames, KeyCode key)
        {
            int frame;
            lock (held) return frames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        // Feed from the host. A change counts as down or up during the next frame that runs, as the engine
        // samples devices when a frame starts; a press and release between two frames gives both.
        public static void SetKey(KeyCode key, bool pressed)
        {
            lock (held)
            {
                if (pressed && held.Add(key)) downFrame[key] = Time.frameCount + 1;
                else if (!pressed && held.Remove(key)) upFrame[key] = Time.frameCount + 1;
            }
        }

        public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

        // The moves between two frames add up to the move of the next frame.
        public static void SetMousePosition(Vector3 position)
        {
            lock (held)
            {
                if (movedFrame != Time.frameCount + 1) moved = Vector3.zero;
                moved += position - mousePosition;
                movedFrame = Time.frameCount + 1;
                mousePosition = position;
            }
        }
    }
}
