// Stand-in for DOTween's ShortcutExtensions on Material (DOTween is not available here); see README.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }
    }
}
