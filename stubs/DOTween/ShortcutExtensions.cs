// Stand-in for DOTween's ShortcutExtensions on Component and Transform (DOTween is not available here); see README.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        // Kills the tweens started on this target; with complete they first jump to their end and fire OnComplete.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast: each euler axis turns the short way (at most 180 degrees) to the end value.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, change = default;
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                from = target.rotation.eulerAngles;
                change = new Vector3(ShortWay(endValue.x - from.x), ShortWay(endValue.y - from.y), ShortWay(endValue.z - from.z));
            }, t => target.rotation = Quaternion.Euler(from + change * t)));
        }

        private static float ShortWay(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
        }

        // A straight local move to endValue plus numJumps parabolic hops of height jumpPower.
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(new Sequence(target, duration, () => from = target.localPosition, t =>
            {
                float hop = t * numJumps % 1f;
                target.localPosition = Vector3.LerpUnclamped(from, endValue, t) + Vector3.up * (jumpPower * 4f * hop * (1f - hop));
            }));
        }

        // Swings the local rotation around its start by euler offsets of up to strength, alternating in sign,
        // about vibrato swings a second, fading out and ending back at the start. randomness (degrees,
        // 0-180) trims each swing by a random part of up to randomness/180.
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            int swings = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[swings + 1];
            for (int i = 1; i < swings; i++)
            {
                float size = (1f - (float)i / swings) * (1f - UnityEngine.Random.value * randomness / 180f);
                offsets[i] = strength * (i % 2 == 1 ? size : -size);
            }
            Quaternion from = default;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localRotation,
                t => target.localRotation = from * Quaternion.Euler(OnPath(offsets, t))));
        }

        // Pushes the local scale to start + punch, then swings back and forth around the start (the swings
        // past it scaled by elasticity), about vibrato swings a second, fading out and ending at the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[swings + 1];
            for (int i = 1; i < swings; i++)
            {
                float size = 1f - (float)(i - 1) / (swings - 1);
                offsets[i] = punch * (i % 2 == 1 ? size : -size * elasticity);
            }
            Vector3 from = default;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = from + OnPath(offsets, t)));
        }

        // The point at fraction t of a path through evenly timed points.
        private static Vector3 OnPath(Vector3[] points, float t)
        {
            float pos = Mathf.Clamp01(t) * (points.Length - 1);
            int i = Math.Min((int)pos, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], pos - i);
        }
    }
}
