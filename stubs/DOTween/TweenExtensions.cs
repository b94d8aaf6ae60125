// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DOTween is not available here); see README.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // False once the tween has completed or been killed.
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        // With complete, the tween first jumps to its end and fires OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.Goto(true);
            }
            t.active = false;
        }
    }
}
