// Stand-in for DOTween's DOTween class and its tween manager (DOTween is not available here); see README.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Tick += Update;
            Engine.Resetting += () =>
            {
                foreach (Tween t in s_Tweens)
                {
                    t.active = false;
                }
                s_Tweens.Clear();
            };
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration);
        }

        internal static Tweener Make(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        internal static Tweener Make(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        internal static Tweener Make(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Color.LerpUnclamped);
        }

        private static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            return Add(new Tweener(target, duration, () => from = getter(), t => setter(lerp(from, endValue, t))));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            s_Tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Matches tweens only by their target object. DOTween's Kill(targetOrId, complete) also
        /// matches tweens by their id.
        /// </summary>
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.active && t.target == target)
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        // Runs on Engine.Tick. Tweens made during this update start on the next one; a tween whose target was
        // destroyed stops without completing; an exception in a tween is logged and stops that tween only.
        private static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    t.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.active = false;
                    Debug.LogException(e);
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }
}
