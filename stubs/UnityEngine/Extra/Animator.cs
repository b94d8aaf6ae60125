// Stand-in for UnityEngine's Animator, AnimatorStateInfo, AnimatorClipInfo and AnimationClip (the Unity engine is
// not available here); see README.
//
// The state machine is the Animator's own serialised fields, written in a prefab description like this:
// { "type": "Animator", "fields": {
//     "defaultState": "Idle",                    // optional; the first state when empty
//     "states": [
//       { "name": "Idle", "clip": "Mill_Idle", "length": 1, "loop": true,
//         "transitions": [ { "to": "Work", "trigger": "isWork" } ] },
//       { "name": "Work", "clip": "Mill_Work", "length": 2, "loop": false, "speed": 1,
//         "events": [ { "time": 1.9, "function": "ProductFlytoShelf" },
//                     { "time": 0.5, "function": "PlaySound", "stringParameter": "Drop" } ],
//         "transitions": [ { "to": "Idle", "exitTime": 1 } ] } ],
//     "anyStateTransitions": [ { "to": "Idle", "trigger": "IdleTrigger" } ] } }
// State: name; clip (clip name, default = state name); length (clip seconds, > 0, default 1); loop (default false);
//   speed (default 1); events; transitions (checked in order, the first that holds is taken).
// Event: time (seconds into the clip); function (method called on every MonoBehaviour of the Animator's
//   GameObject, any access level); optional stringParameter / floatParameter / intParameter, passed when the
//   method takes one parameter of that type. An event fires when the clip time passes it (each loop again).
// Transition: to (state name) and conditions that must all hold: trigger (set trigger, consumed when taken);
//   bool + boolValue (default true); float + greater and/or less (strict); exitTime (normalized time reached,
//   -1 = none). At most one transition per frame; the new state starts at time 0 (no blending).
//   anyStateTransitions are checked before the current state's (a trigger may re-enter the current state).
// Parameters need no declaration: any name set with SetTrigger/SetBool/SetFloat exists; unset ones read false/0.
// Like Unity (keepAnimatorStateOnDisable false), OnDisable drops the current state and clears the parameters: the
// default state starts again on the next Update once enabled.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name;
            public string clip;
            public float length = 1f;
            public bool loop;
            public float speed = 1f;
            public Event[] events = new Event[0];
            public Transition[] transitions = new Transition[0];
            internal AnimationClip asset;
        }

        [Serializable]
        public class Event
        {
            public float time;
            public string function;
            public string stringParameter;
            public float floatParameter;
            public int intParameter;
        }

        [Serializable]
        public class Transition
        {
            public string to;
            public string trigger;
            public string @bool;
            public bool boolValue = true;
            public string @float;
            public float greater = float.NegativeInfinity;
            public float less = float.PositiveInfinity;
            public float exitTime = -1f;
        }

        public string defaultState;
        public State[] states = new State[0];
        public Transition[] anyStateTransitions = new Transition[0];

        State current;
        float time;
        Dictionary<int, float> parameters = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;

        // CRC-32 of the UTF-8 name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = 1f; }
        public void SetBool(int id, bool value) { parameters[id] = value ? 1f : 0f; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        float Get(int id) { return parameters.TryGetValue(id, out float v) ? v : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Current;
            return s == null ? new AnimatorStateInfo() : new AnimatorStateInfo(s.name, time / s.length, s.length);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            State s = Current;
            if (s == null)
                return new AnimatorClipInfo[0];
            if (s.asset == null)
                s.asset = new AnimationClip { name = string.IsNullOrEmpty(s.clip) ? s.name : s.clip, length = s.length };
            return new[] { new AnimatorClipInfo(s.asset) };
        }

        State Current
        {
            get
            {
                if (current == null && states.Length > 0)
                    Enter(string.IsNullOrEmpty(defaultState) ? states[0].name : defaultState);
                return current;
            }
        }

        void Enter(string name)
        {
            current = Array.Find(states, s => s.name == name) ?? throw new ArgumentException("Animator on '" + this.name + "' has no state '" + name + "'");
            time = 0f;
        }

        private void OnDisable()
        {
            parameters.Clear();
            current = null;
        }

        private void Update()
        {
            State s = Current;
            if (s == null)
                return;
            Transition t = Array.Find(anyStateTransitions, Holds) ?? Array.Find(s.transitions, Holds);
            if (t != null)
            {
                if (!string.IsNullOrEmpty(t.trigger))
                    parameters.Remove(StringToHash(t.trigger));
                Enter(t.to);
                s = current;
            }
            float from = time;
            time += Time.deltaTime * speed * s.speed;
            int lastLoop = s.loop ? (int)(time / s.length) : 0;
            for (int k = (int)(from / s.length); k <= lastLoop; k++)
                foreach (Event e in s.events)
                {
                    float at = e.time + k * s.length;
                    if (at >= from && at < time)
                        Send(e, s);
                }
        }

        bool Holds(Transition t)
        {
            return (t.exitTime < 0f || time / current.length >= t.exitTime)
                && (string.IsNullOrEmpty(t.trigger) || Get(StringToHash(t.trigger)) != 0f)
                && (string.IsNullOrEmpty(t.@bool) || (Get(StringToHash(t.@bool)) != 0f) == t.boolValue)
                && (string.IsNullOrEmpty(t.@float) || (Get(StringToHash(t.@float)) > t.greater && Get(StringToHash(t.@float)) < t.less));
        }

        // SendMessage semantics: every MonoBehaviour of this GameObject that has a method of that name gets the call.
        void Send(Event e, State s)
        {
            bool received = false;
            foreach (MonoBehaviour target in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindMethod(target.GetType(), e.function);
                if (m == null)
                    continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                    args = new[] { ps[0].ParameterType == typeof(string) ? e.stringParameter : ps[0].ParameterType == typeof(int) ? (object)e.intParameter : e.floatParameter };
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException x)
                {
                    Debug.LogException(x.InnerException);
                }
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + e.function + "' on state '" + s.name + "' of '" + name + "' has no receiver");
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1)
                        return m;
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            stateName = name;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }
        public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
        public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }

        public AnimationClip clip { get; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
    }
}
