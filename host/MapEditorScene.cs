using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The map editor's scene: its root objects instead of the game's, driven by the game's commands plus what
    /// the editor reads: it reads the mouse, not touches, so here `tap` and `drag` press the left mouse button,
    /// `rdrag` the right one; `wheel V N` turns the scroll wheel; `type PATH TEXT` types into an input field and
    /// ends the edit; `select PATH N` picks a dropdown option.
    /// </summary>
    public static class MapEditorScene
    {
        /// <summary>
        /// The data folder stands for the project: the editor reads and saves Assets/Resources/TextAsset/Map.json
        /// and lists the decorations from the files in Assets/Resources/Sprites/Decoration.
        /// </summary>
        public static Session Start(string dataFolder)
        {
            Engine.Reset(dataFolder);
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/TextAsset"));
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Sprites/Decoration"));

            new GameObject("EventSystem").AddComponent<EventSystem>();
            Place("MapEditorCameraController");
            Place("MapEditorEnvironmentManager");
            Place("MapEditor");
            Place("MapEditorUI");
            return new Session();
        }

        /// <summary>
        /// A scene object made from its description under Prefabs/MapEditor.
        /// </summary>
        private static void Place(string name)
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MapEditor/" + name)).name = name;
        }

        /// <summary>
        /// Runs one typed command: the editor's own, else the game's.
        /// </summary>
        public static string Execute(Session session, string line)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string[] typed = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts.Length > 0 ? parts[0] : null)
            {
                case "tap": Tap(Number(parts, 1), Number(parts, 2)); return null;
                case "drag": Drag(Number(parts, 1), Number(parts, 2), Number(parts, 3), Number(parts, 4)); return null;
                case "rdrag": Drag(Number(parts, 1), Number(parts, 2), Number(parts, 3), Number(parts, 4), true); return null;
                case "wheel": Wheel(Number(parts, 1), (int)Number(parts, 2)); return null;
                case "type": Type(typed[1], typed.Length > 2 ? typed[2] : string.Empty); return null;
                case "select": Select(parts[1], (int)Number(parts, 2)); return null;
                default: return session.Execute(line);
            }
        }

        /// <summary>
        /// The left button pressed and released at one screen point, a frame apart.
        /// </summary>
        public static void Tap(float x, float y)
        {
            var position = new Vector3(x, y, 0f);
            Mouse(position, true);
            Mouse(position, false);
            Engine.Step(Session.FrameTime);
        }

        /// <summary>
        /// The left (or right) button held while the mouse moves from one screen point to another over half a second.
        /// </summary>
        public static void Drag(float x1, float y1, float x2, float y2, bool right = false)
        {
            const int steps = 30;
            var from = new Vector3(x1, y1, 0f);
            var to = new Vector3(x2, y2, 0f);
            Mouse(from, !right, right);
            for (int i = 1; i <= steps; i++)
            {
                Mouse(from + (to - from) * ((float)i / steps), !right, right);
            }
            Mouse(to, false);
            Engine.Step(Session.FrameTime);
        }

        private static void Mouse(Vector3 position, bool left, bool right = false)
        {
            Input.SetMouse(position, left, right);
            Engine.Step(Session.FrameTime);
        }

        /// <summary>
        /// The scroll wheel ("Mouse ScrollWheel" axis) at value V for N frames, then one frame.
        /// </summary>
        public static void Wheel(float value, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Input.SetAxis("Mouse ScrollWheel", value);
                Engine.Step(Session.FrameTime);
            }
            Engine.Step(Session.FrameTime);
        }

        /// <summary>
        /// Text typed into the input field at that path, then the edit ended (as on Enter), then one frame.
        /// </summary>
        public static void Type(string path, string text)
        {
            var input = Find(path).GetComponent<InputField>();
            input.text = text;
            input.onEndEdit.Invoke(text);
            Engine.Step(Session.FrameTime);
        }

        /// <summary>
        /// Option N picked in the dropdown at that path (a change is reported), then one frame.
        /// </summary>
        public static void Select(string path, int option)
        {
            var dropdown = Find(path).GetComponent<Dropdown>();
            if (dropdown.value != option)
            {
                dropdown.SetValueWithoutNotify(option);
                dropdown.onValueChanged.Invoke(option);
            }
            Engine.Step(Session.FrameTime);
        }

        private static GameObject Find(string path)
        {
            var target = Engine.FindByPath(path);
            if (target == null || !target.activeInHierarchy)
            {
                throw new ArgumentException("no active object at " + path);
            }
            return target;
        }

        private static float Number(string[] parts, int index)
        {
            return float.Parse(parts[index], CultureInfo.InvariantCulture);
        }
    }
}
