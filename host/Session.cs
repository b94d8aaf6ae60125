using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using Framework;
using Framework.Debugger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// One run of the game on the engine stand-in: the root objects a scene would hold, and the typed commands
    /// that act as the device's screen and finger. Tests drive the game through this class too.
    /// </summary>
    public sealed class Session
    {
        public const float FrameTime = 1f / 60f;

        public bool Quitted { get; private set; }

        internal Session()
        {
        }

        /// <summary>
        /// The boot scene: DebuggerManager with its settings asset, the UIManager with its five layers, an
        /// EventSystem, the main camera and GameEntry, whose Start begins the game on the first frame.
        /// </summary>
        public static Session StartGame(string dataFolder)
        {
            Engine.Reset(dataFolder);
            ResetGameStatics();

            new GameObject("DebuggerManager").AddComponent<DebuggerManager>().Debugger = Resources.Load<Debugger>("DebuggerConfig");

            var uiManager = new GameObject("UIManager");
            foreach (string layer in new[] { "Background", "Normal", "Tips", "GuideHint", "OutGame" })
            {
                var root = new GameObject(layer);
                root.AddComponent<RectTransform>();
                root.AddComponent<Canvas>();
                root.AddComponent<CanvasGroup>();
                root.transform.SetParent(uiManager.transform, false);
            }
            uiManager.AddComponent<UIManager>();

            new GameObject("EventSystem").AddComponent<EventSystem>();

            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographic = true;

            new GameObject("GameEntry").AddComponent<GameEntry>();
            return new Session();
        }

        /// <summary>
        /// Engine.Reset clears the scene, but the game's plain singletons and static fields live on in this process:
        /// they are set back to their first state, so a second start begins like the first. The old Log first lets go
        /// of the log events (as it does on quit).
        /// </summary>
        private static void ResetGameStatics()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            object log = typeof(Log).GetField("_instance", statics).GetValue(null);
            if (log != null)
            {
                typeof(Log).GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(log, null);
            }

            foreach (var type in new[] { typeof(Log), typeof(SettingManager), typeof(LocalizationManager), typeof(DataManager), typeof(Resource),
                typeof(App), typeof(InputEventManager), typeof(TouchInput), typeof(EnvironmentSystem), typeof(AdBase), typeof(DalvabexSDKManager) })
            {
                foreach (var field in type.GetFields(statics))
                {
                    if (field.IsLiteral || field.IsInitOnly)
                    {
                        continue;
                    }
                    if (field.GetValue(null) is IDictionary map)
                    {
                        map.Clear();
                    }
                    else
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one typed command and returns what it prints.
        /// </summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }

            switch (parts[0])
            {
                case "wait": Wait(Number(parts, 1)); return null;
                case "click": Click(line.Trim().Substring(5).Trim()); return null;
                case "tap": Tap(Number(parts, 1), Number(parts, 2)); return null;
                case "drag": Drag(Number(parts, 1), Number(parts, 2), Number(parts, 3), Number(parts, 4)); return null;
                case "slide": Slide(parts[1], Number(parts, 2)); return null;
                case "tree": return Tree(parts.Length > 1 ? line.Trim().Substring(4).Trim() : null);
                case "pause": Pause(true); return null;
                case "resume": Pause(false); return null;
                case "quit": Quit(); return null;
                default: throw new ArgumentException("unknown command: " + parts[0]);
            }
        }

        public void Wait(float seconds)
        {
            Engine.Run(seconds, FrameTime);
        }

        /// <summary>
        /// Pointer down, up and click on the UI object at that scene path, then one frame.
        /// </summary>
        public void Click(string path)
        {
            var target = Engine.FindByPath(path);
            if (target == null || !target.activeInHierarchy)
            {
                throw new ArgumentException("no active object at " + path);
            }
            EventSystem.current.Click(target);
            Engine.Step(FrameTime);
        }

        /// <summary>
        /// Moves the slider at that scene path to the value, as dragging its handle does, then one frame.
        /// </summary>
        public void Slide(string path, float value)
        {
            var target = Engine.FindByPath(path);
            if (target == null || !target.activeInHierarchy)
            {
                throw new ArgumentException("no active object at " + path);
            }
            target.GetComponent<Slider>().value = value;
            Engine.Step(FrameTime);
        }

        /// <summary>
        /// A touch that begins and ends at one screen point, a frame apart.
        /// </summary>
        public void Tap(float x, float y)
        {
            var position = new Vector2(x, y);
            Touch(position, Vector2.zero, TouchPhase.Began);
            Touch(position, Vector2.zero, TouchPhase.Ended);
            Engine.Step(FrameTime);
        }

        /// <summary>
        /// A touch that moves from one screen point to another over half a second.
        /// </summary>
        public void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 30;
            var from = new Vector2(x1, y1);
            var to = new Vector2(x2, y2);
            Touch(from, Vector2.zero, TouchPhase.Began);
            var last = from;
            for (int i = 1; i <= steps; i++)
            {
                var position = from + (to - from) * ((float)i / steps);
                Touch(position, position - last, TouchPhase.Moved);
                last = position;
            }
            Touch(to, Vector2.zero, TouchPhase.Ended);
            Engine.Step(FrameTime);
        }

        private static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase, tapCount = 1 });
            Engine.Step(FrameTime);
        }

        public void Pause(bool paused)
        {
            Engine.SendMessageToAll("OnApplicationPause", paused);
            Engine.Step(FrameTime);
        }

        /// <summary>
        /// The app left as on a device: OnApplicationPause(true), then OnApplicationQuit, then a wait for the save
        /// GameSave may still be writing on a worker thread (a device's process outlives that write).
        /// </summary>
        public void Quit()
        {
            Engine.SendMessageToAll("OnApplicationPause", true);
            Engine.SendMessageToAll("OnApplicationQuit");
            Quitted = true;
            while (System.Threading.ThreadPool.PendingWorkItemCount > 0)
            {
                System.Threading.Thread.Sleep(10);
            }
            System.Threading.Thread.Sleep(50);
            lock (GameSave.SaveLock)
            {
            }
        }

        /// <summary>
        /// The active objects under the path (or the whole scene), one a line, indented by depth, with what
        /// they show.
        /// </summary>
        public string Tree(string path = null)
        {
            var text = new StringBuilder();
            if (path == null)
            {
                foreach (var root in Engine.RootObjects)
                {
                    Describe(root.transform, 0, text);
                }
            }
            else
            {
                var target = Engine.FindByPath(path);
                if (target == null)
                {
                    throw new ArgumentException("no object at " + path);
                }
                Describe(target.transform, 0, text);
            }
            return text.ToString().TrimEnd();
        }

        private static void Describe(Transform transform, int depth, StringBuilder text)
        {
            if (!transform.gameObject.activeSelf)
            {
                return;
            }
            text.Append(' ', depth * 2).Append(transform.name);
            foreach (var component in transform.GetComponents<Component>())
            {
                switch (component)
                {
                    case Text label: text.Append(" \"").Append(label.text).Append('"'); break;
                    case Image image:
                        text.Append(" [image ").Append(image.sprite != null ? image.sprite.name : "-");
                        if (image.fillAmount < 1f)
                        {
                            text.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                        }
                        text.Append(']');
                        break;
                    case SpriteRenderer renderer when renderer.enabled: text.Append(" [sprite ").Append(renderer.sprite != null ? renderer.sprite.name : "-").Append(']'); break;
                    case Toggle toggle: text.Append(toggle.isOn ? " [on]" : " [off]"); break;
                    case Slider slider: text.Append(" [slider ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture)).Append(']'); break;
                    case Button button: text.Append(button.interactable ? " [button]" : " [button disabled]"); break;
                }
            }
            text.AppendLine();
            foreach (Transform child in transform)
            {
                Describe(child, depth + 1, text);
            }
        }

        private static float Number(string[] parts, int index)
        {
            return float.Parse(parts[index], CultureInfo.InvariantCulture);
        }
    }
}
