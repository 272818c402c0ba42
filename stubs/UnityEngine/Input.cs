// Stand-in for the Unity engine (UnityEngine): input as static state that the host sets for each frame; see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // The host queues changes (SetKey, SetTouches, Tap); Step(), run by Engine.Frame
    // before Update, applies them: a key pressed in this step is "down" this frame and held until
    // released; a release is "up" for one frame. A press and release queued before the same frame
    // give down in that frame and up in the next.
    public sealed class Input
    {
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        static readonly List<(int code, bool pressed)> pending = new List<(int, bool)>();
        static readonly Queue<Touch[]> touchQueue = new Queue<Touch[]>();
        static Touch[] touches = new Touch[0];
        const int MouseBase = 100000;   // mouse buttons share the key sets under these codes

        public static bool GetKey(KeyCode key) => held.Contains((int)key);
        public static bool GetKeyDown(KeyCode key) => down.Contains((int)key);
        public static bool GetKeyUp(KeyCode key) => up.Contains((int)key);
        public static bool GetMouseButton(int button) => held.Contains(MouseBase + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(MouseBase + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(MouseBase + button);
        public static Vector3 mousePosition { get; private set; }               // pixels, origin bottom-left
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => index >= 0 && index < touches.Length ? touches[index] : default;

        // ---- host side ----
        public static void SetKey(KeyCode key, bool pressed) => pending.Add(((int)key, pressed));
        // The touches of one coming frame (pixels, origin bottom-left); several calls fill several frames.
        public static void SetTouches(params Touch[] frameTouches) => touchQueue.Enqueue(frameTouches ?? new Touch[0]);
        // A finger down (Began) in the next frame and lifted (Ended) in the one after.
        public static void Tap(float x, float y, int fingerId = 0)
        {
            SetTouches(new Touch(fingerId, new Vector2(x, y), TouchPhase.Began));
            SetTouches(new Touch(fingerId, new Vector2(x, y), TouchPhase.Ended));
        }
        public static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pending.Clear(); touchQueue.Clear();
            touches = new Touch[0]; mousePosition = default;
        }

        // Start of a frame: last frame's down/up end, queued changes apply. Without queued touches,
        // ended touches go away and the others become Stationary.
        public static void Step()
        {
            down.Clear(); up.Clear();
            var later = new List<(int, bool)>();
            foreach (var (code, pressed) in pending)
            {
                if (pressed) { if (held.Add(code)) down.Add(code); }
                else if (down.Contains(code)) later.Add((code, false));
                else if (held.Remove(code)) up.Add(code);
            }
            pending.Clear(); pending.AddRange(later);

            if (touchQueue.Count > 0) touches = touchQueue.Dequeue();
            else
            {
                var next = new List<Touch>();
                foreach (Touch t in touches)
                    if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                        next.Add(new Touch(t.fingerId, t.position, TouchPhase.Stationary));
                touches = next.ToArray();
            }
        }
    }

    public struct Touch
    {
        readonly int id; readonly Vector2 pos; readonly TouchPhase ph;
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { id = fingerId; pos = position; ph = phase; }
        public int fingerId => id;
        public Vector2 position => pos;                     // pixels, origin bottom-left
        public TouchPhase phase => ph;
    }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    // Unity numbering (SDL key codes): the code casts plain numbers, e.g. (KeyCode)13 = Return.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
    }
}
