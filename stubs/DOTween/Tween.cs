// Stand-in for DOTween's Tween, Tweener, Sequence, Ease and callback types (DOTween is not available here); see README.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only a subset of DOTween's eases, numbered from Linear at 0. DOTween's enum starts with
    /// Unset, so integer values don't carry over between the two.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        OutCubic,
        InBack,
        OutBack,
        InBounce,
    }

    /// <summary>
    /// Only Fast exists here; DOTween also has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
    }

    public abstract class ABSSequentiable
    {
    }

    // A tween reads its start value on its first update (or when completed before that), then each frame
    // applies the eased fraction of its duration; at the end it applies 1, fires OnComplete and is killed.
    public abstract class Tween : ABSSequentiable
    {
        internal readonly object target;
        internal readonly float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal bool active = true;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        private bool started;
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tween(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed >= duration);
        }

        internal void Goto(bool end)
        {
            if (!started)
            {
                started = true;
                startup();
            }
            apply(end ? 1f : Evaluate(ease, elapsed / duration));
            onUpdate?.Invoke();
            if (end)
            {
                active = false;
                onComplete?.Invoke();
            }
        }

        // The standard (Penner) easing curves; overshoot 1.70158 for Back.
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                default:
                    return t;
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action startup, Action<float> apply)
            : base(target, duration, startup, apply)
        {
        }
    }

    public sealed class Sequence : Tween
    {
        internal Sequence(object target, float duration, Action startup, Action<float> apply)
            : base(target, duration, startup, apply)
        {
        }
    }
}
