// Stand-in for the Unity player loop (the Unity engine is not available here); see README.
// All scene state lives here, so Reset really clears it. The host and tests drive frames with Step/Run.
//
// A frame (Step), in Unity's order: Time advances; Input takes what the host set; pending Start(); Update() on
// every active and enabled Behaviour; coroutines waiting on null / WaitForSeconds / WaitForSecondsRealtime /
// CustomYieldInstruction / AsyncOperation / another Coroutine resume; the Tick event (global stand-ins such as
// DOTween advance there); LateUpdate(); WaitForEndOfFrame coroutines resume; queued Destroy()s are done.
// Messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and those of SendMessageToAll) are
// found by name on the component's type and its bases, any access level, and cached per type. Exceptions in a
// message are logged with Debug.LogException and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class MessageSet
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        private const int WaitNextFrame = 0, WaitSeconds = 1, WaitAsync = 2, WaitCoroutine = 3, WaitEndOfFrame = 4;
        private const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Behaviour> s_Updaters = new List<Behaviour>();
        private static readonly List<Behaviour> s_LateUpdaters = new List<Behaviour>();
        private static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly Dictionary<Type, MessageSet> s_Messages = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool s_Destroyed;
        // 0 outside Step, 1 in a frame before its end-of-frame phase, 2 from the end-of-frame phase on.
        private static int s_Phase;

        // Raised by Reset after the scene is cleared, so other stand-ins drop their static state.
        private static int s_MainThread;
        public static event Action Resetting;

        // Raised once a frame, after coroutines and before LateUpdate.
        public static event Action Tick;

        // Scene root objects, in creation order.
        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                var roots = new List<GameObject>();
                foreach (var go in s_Objects)
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                    {
                        roots.Add(go);
                    }
                }
                return roots;
            }
        }

        // Destroys every scene object at once (no messages), clears all registries and caches, resets Time and
        // Input, points Application's paths into dataFolder, then raises Resetting.
        public static void Reset(string dataFolder)
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            foreach (var go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            foreach (var co in s_Coroutines)
            {
                co.m_Done = true;
            }
            s_Objects.Clear();
            s_Updaters.Clear();
            s_LateUpdaters.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_Destroyed = false;
            s_Phase = 0;
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            Application.Reset(dataFolder);
            Resetting?.Invoke();
        }

        /// <summary>
        /// Unlike Unity's player loop, this frame has no FixedUpdate, physics or rendering phase,
        /// and Step never calls FixedUpdate.
        /// </summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            s_Phase = 1;
            Input.BeginFrame();
            for (int i = 0; i < s_StartQueue.Count; i++)
            {
                var b = s_StartQueue[i];
                b.m_StartQueued = false;
                if (!b.m_Destroyed && b.m_Live && !b.m_Started)
                {
                    b.m_Started = true;
                    if (Call(b, b.m_Messages.Start, null) is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            s_StartQueue.Clear();
            int count = s_Updaters.Count;
            for (int i = 0; i < count; i++)
            {
                var b = s_Updaters[i];
                if (b.m_Live && b.m_Started && !b.m_Destroyed)
                {
                    Call(b, b.m_Messages.Update, null);
                }
            }
            ResumeCoroutines();
            try
            {
                Tick?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            count = s_LateUpdaters.Count;
            for (int i = 0; i < count; i++)
            {
                var b = s_LateUpdaters[i];
                if (b.m_Live && b.m_Started && !b.m_Destroyed)
                {
                    Call(b, b.m_Messages.LateUpdate, null);
                }
            }
            s_Phase = 2;
            for (int i = 0; i < s_Coroutines.Count; i++)
            {
                var co = s_Coroutines[i];
                if (!co.m_Done && co.m_WaitKind == WaitEndOfFrame && co.m_WaitFrame <= Time.frameCount)
                {
                    Advance(co);
                }
            }
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                DestroyNow(s_DestroyQueue[i]);
            }
            s_DestroyQueue.Clear();
            if (s_Destroyed)
            {
                s_Destroyed = false;
                s_Objects.RemoveAll(go => go.m_Destroyed);
                s_Updaters.RemoveAll(b => b.m_Destroyed);
                s_LateUpdaters.RemoveAll(b => b.m_Destroyed);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
            s_Phase = 0;
        }

        // Steps until that much unscaled time has passed.
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (double elapsed = 0; elapsed < seconds - 1e-6; elapsed += dt)
            {
                Step(dt);
            }
        }

        // "Root/child/grandchild", one object of that name at each step: the first active one (the first one when none
        // is active), or with "Name[n]" the n-th of that name, from 0.
        public static GameObject FindByPath(string path)
        {
            GameObject found = null;
            foreach (string segment in path.Split('/'))
            {
                string name = segment;
                int index = -1;
                int open = segment.LastIndexOf('[');
                if (open > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(open + 1, segment.Length - open - 2), out index))
                {
                    name = segment.Substring(0, open);
                }
                var named = new List<GameObject>();
                foreach (var candidate in found == null ? RootObjects : Children(found))
                {
                    if (candidate.name == name)
                    {
                        named.Add(candidate);
                    }
                }
                found = index >= 0 ? (index < named.Count ? named[index] : null)
                    : named.Find(o => o.activeInHierarchy) ?? (named.Count > 0 ? named[0] : null);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        private static IEnumerable<GameObject> Children(GameObject parent)
        {
            foreach (Transform child in parent.transform)
            {
                yield return child.gameObject;
            }
        }

        // Calls the method of that name on every Behaviour of the active scene objects (with args when it takes
        // that many parameters, else with none when it takes none).
        public static void SendMessageToAll(string message, params object[] args)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && !b.m_Destroyed)
                    {
                        var method = FindMessage(b.GetType(), message, args.Length);
                        if (method != null)
                        {
                            Call(b, method, method.GetParameters().Length == 0 ? null : args);
                        }
                    }
                }
            }
        }

        // As in Unity, the scene is only reached from the main thread (the one that reset the engine).
        internal static void CheckMainThread(string api)
        {
            // s_MainThread stays 0 until the first Reset, so before that this stub lets calls from
            // any thread through; Unity throws for these calls from any thread other than the main
            // one.
            if (s_MainThread != 0 && Environment.CurrentManagedThreadId != s_MainThread)
            {
                throw new InvalidOperationException(api + " can only be called from the main thread.");
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            CheckMainThread("FindObjectsOfType");
            foreach (var go in s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // Puts a built tree (new, or a finished clone) into the scene, then wakes what is active.
        internal static void AddToScene(GameObject root)
        {
            CheckMainThread("Creating a GameObject");
            Register(root);
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        private static void Register(GameObject go)
        {
            go.m_InScene = true;
            s_Objects.Add(go);
            foreach (var c in go.m_Components)
            {
                RegisterComponent(c);
            }
            foreach (var child in go.m_Transform.m_Children)
            {
                Register(child.m_GameObject);
            }
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is Behaviour b)
            {
                b.m_Messages = Messages(b.GetType());
                if (b.m_Messages.Update != null)
                {
                    s_Updaters.Add(b);
                }
                if (b.m_Messages.LateUpdate != null)
                {
                    s_LateUpdaters.Add(b);
                }
            }
        }

        internal static void WakeComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Wake(b);
            }
        }

        internal static void ActiveMaybeChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || go.m_Destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
            {
                Activate(go);
            }
            else if (!active && wasActive)
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_Awakened || b.m_Destroyed || !b.m_GameObject.m_InScene)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Wake(b);
            }
            else if (b.m_Live)
            {
                b.m_Live = false;
                Call(b, b.m_Messages.OnDisable, null);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    return;
                }
                if (c is Behaviour b && !b.m_Destroyed)
                {
                    Wake(b);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && !go.m_Destroyed && go.activeInHierarchy)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        // Awake the first time; OnEnable (and Start queued) when enabled.
        private static void Wake(Behaviour b)
        {
            if (!b.m_Awakened)
            {
                b.m_Awakened = true;
                Call(b, b.m_Messages.Awake, null);
            }
            if (b.m_Enabled && !b.m_Live && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_Live = true;
                if (!b.m_Started && !b.m_StartQueued)
                {
                    b.m_StartQueued = true;
                    s_StartQueue.Add(b);
                }
                Call(b, b.m_Messages.OnEnable, null);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                {
                    if (b.m_Live)
                    {
                        b.m_Live = false;
                        Call(b, b.m_Messages.OnDisable, null);
                    }
                    if (b is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!Object.IsNull(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
                var parent = go.m_Transform.m_Parent;
                if (parent != null)
                {
                    parent.m_Children.RemoveAt(parent.m_Children.FindIndex(t => ReferenceEquals(t, go.m_Transform)));
                }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.RemoveAt(c.m_GameObject.m_Components.FindIndex(x => ReferenceEquals(x, c)));
            }
            else
            {
                obj.m_Destroyed = true;
            }
            s_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is Behaviour b && c.m_GameObject.m_InScene)
            {
                if (b.m_Live)
                {
                    b.m_Live = false;
                    Call(b, b.m_Messages.OnDisable, null);
                }
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                if (b.m_Awakened)
                {
                    Call(b, b.m_Messages.OnDestroy, null);
                }
            }
            c.m_Destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            (owner.m_Coroutines ??= new List<Coroutine>()).Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        private static void ResumeCoroutines()
        {
            int frame = Time.frameCount;
            for (int i = 0; i < s_Coroutines.Count; i++)
            {
                var co = s_Coroutines[i];
                if (co.m_Done || co.m_WaitFrame >= frame)
                {
                    continue;
                }
                bool ready;
                switch (co.m_WaitKind)
                {
                    case WaitNextFrame: ready = true; break;
                    case WaitSeconds: ready = Time.s_Time >= co.m_WaitUntil; break;
                    case WaitAsync: ready = ((AsyncOperation)co.m_WaitFor).isDone; break;
                    case WaitCoroutine: ready = ((Coroutine)co.m_WaitFor).m_Done; break;
                    default: ready = false; break;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        // Runs the routine until it yields something to wait for. A yielded IEnumerator (also a
        // CustomYieldInstruction) is run inside it to its end first, frame by frame.
        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        StopCoroutine(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitFor = current;
                switch (current)
                {
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.m_WaitKind = WaitSeconds;
                        co.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_WaitKind = WaitEndOfFrame;
                        co.m_WaitFrame = s_Phase == 1 ? Time.frameCount : Time.frameCount + 1;
                        return;
                    case AsyncOperation _:
                        co.m_WaitKind = WaitAsync;
                        return;
                    case Coroutine other:
                        if (other.m_Done)
                        {
                            continue;
                        }
                        co.m_WaitKind = WaitCoroutine;
                        return;
                    default:
                        co.m_WaitKind = WaitNextFrame;
                        return;
                }
            }
        }

        private static MessageSet Messages(Type type)
        {
            if (!s_Messages.TryGetValue(type, out var set))
            {
                set = new MessageSet
                {
                    Awake = FindMessage(type, "Awake", 0),
                    OnEnable = FindMessage(type, "OnEnable", 0),
                    Start = FindMessage(type, "Start", 0),
                    Update = FindMessage(type, "Update", 0),
                    LateUpdate = FindMessage(type, "LateUpdate", 0),
                    OnDisable = FindMessage(type, "OnDisable", 0),
                    OnDestroy = FindMessage(type, "OnDestroy", 0),
                };
                s_Messages.Add(type, set);
            }
            return set;
        }

        // The most derived method of that name taking that many parameters (or none).
        private static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (s_Methods.TryGetValue(key, out var cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(AnyMethod))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && (n == parameterCount || n == 0))
                    {
                        found = m;
                        if (n == parameterCount)
                        {
                            break;
                        }
                    }
                }
            }
            s_Methods.Add(key, found);
            return found;
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
