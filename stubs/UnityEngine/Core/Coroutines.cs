// Stand-in for UnityEngine's coroutine handle and yield instructions (the Unity engine is not available here);
// see README. Engine.cs runs the coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_WaitKind;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal object m_WaitFor;

        internal Coroutine()
        {
        }
    }

    // Scaled time (Time.deltaTime).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Polled once a frame (as a nested IEnumerator) until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    // Unscaled time: the frames' dt summed (Time.realtimeSinceStartup), not the wall clock.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private double m_Until = -1;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0)
                {
                    m_Until = Time.s_Unscaled + m_Seconds;
                }
                return Time.s_Unscaled < m_Until;
            }
        }
    }

    // Done from the frame after the one it was made in.
    public class AsyncOperation : YieldInstruction
    {
        private readonly int m_Frame = Time.frameCount;

        public bool isDone
        {
            get { return Time.frameCount > m_Frame; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }
}
