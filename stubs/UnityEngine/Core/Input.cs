// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (the Unity engine is not available here); see
// README. There is no device: the host (or a test) says what the screen, mouse and keyboard do, and Engine.Step
// takes it at the start of the next frame:
//   Input.SetTouches(params Touch[])          the touches of the next frame only (none afterwards unless set again)
//   Input.SetMouse(Vector3 position, bool button0 = false, bool button1 = false, bool button2 = false)
//                                             mouse position and held buttons from the next frame on
//   Input.SetKey(KeyCode key, bool down)      a key held (or released) from the next frame on
//   Input.SetAxis(string axisName, float v)   an axis value (e.g. "Mouse ScrollWheel") for the next frame only
// GetMouseButtonDown/Up and GetKeyDown/Up are true in the frame the held state changed. Engine.Reset clears all.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }

        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static Touch[] s_NextTouches = new Touch[0];
        private static Touch[] s_Touches = new Touch[0];
        private static Vector3 s_NextMousePosition;
        private static Vector3 s_MousePosition;
        private static readonly bool[] s_NextButtons = new bool[3];
        private static readonly bool[] s_Buttons = new bool[3];
        private static readonly bool[] s_LastButtons = new bool[3];
        private static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_LastKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_NextAxes = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static void SetTouches(params Touch[] touches)
        {
            s_NextTouches = touches;
        }

        public static void SetMouse(Vector3 position, bool button0 = false, bool button1 = false, bool button2 = false)
        {
            s_NextMousePosition = position;
            s_NextButtons[0] = button0;
            s_NextButtons[1] = button1;
            s_NextButtons[2] = button2;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_NextKeys.Add(key);
            }
            else
            {
                s_NextKeys.Remove(key);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            s_NextAxes[axisName] = value;
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return s_Buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Buttons[button] && !s_LastButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !s_Buttons[button] && s_LastButtons[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key) && !s_LastKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Keys.Contains(key) && s_LastKeys.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        internal static void BeginFrame()
        {
            s_Touches = s_NextTouches;
            s_NextTouches = new Touch[0];
            s_MousePosition = s_NextMousePosition;
            for (int i = 0; i < 3; i++)
            {
                s_LastButtons[i] = s_Buttons[i];
                s_Buttons[i] = s_NextButtons[i];
            }
            s_LastKeys.Clear();
            s_LastKeys.UnionWith(s_Keys);
            s_Keys.Clear();
            s_Keys.UnionWith(s_NextKeys);
            s_Axes.Clear();
            foreach (var pair in s_NextAxes)
            {
                s_Axes[pair.Key] = pair.Value;
            }
            s_NextAxes.Clear();
        }

        internal static void Reset()
        {
            s_NextTouches = new Touch[0];
            s_Touches = new Touch[0];
            s_NextMousePosition = s_MousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                s_NextButtons[i] = s_Buttons[i] = s_LastButtons[i] = false;
            }
            s_NextKeys.Clear();
            s_Keys.Clear();
            s_LastKeys.Clear();
            s_NextAxes.Clear();
            s_Axes.Clear();
        }
    }
}
