/*
 * Extension helpers for Unity vectors, colors, strings, collections and UI components, plus tween
 * shortcuts built on DOTween. The vector and color helpers rebuild a value and keep any component
 * whose argument is left null. The rich-text helpers wrap text in size or color tags. The Image
 * overloads of Fade, BuffHint and BuffPunchHint store their tween in static dictionaries keyed by
 * the Image, and ignore a new call while the stored tween is still active, so those dictionaries
 * are state shared by every caller. The other tween helpers start a fresh tween on each call.
 */
using Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class AllExtension
{
    #region Vector扩展方法
    /// <summary>
    /// 修改Vector2向量
    /// </summary>
    /// <param name="origin">原向量</param>
    /// <param name="x">改变x轴插值</param>
    /// <param name="y">改变y轴插值</param>
    /// <returns></returns>
    public static Vector2 WithV2(this Vector2 origin, float? x = null, float? y = null)
    {
        // A null argument keeps the original component; for example (3,4).WithV2(y: 0) gives
        // (3,0).
        return new Vector2(x ?? origin.x, y ?? origin.y);
    }

    /// <summary>
    /// 修改Vector3向量
    /// </summary>
    /// <param name="origin">原向量</param>
    /// <param name="x">改变x轴插值</param>
    /// <param name="y">改变y轴插值</param>
    /// <param name="z">改变z轴插值</param>
    /// <returns></returns>
    public static Vector3 WithV3(this Vector3 origin, float? x = null, float? y = null, float? z = null)

    {
        // Vector3 is a struct, so the caller's vector is unchanged and the returned value has to
        // be assigned to take effect.
        return new Vector3(x ?? origin.x, y ?? origin.y, z ?? origin.z);
    }
    #endregion

    #region 颜色扩展方法

    /// <summary>
    /// 改变颜色插值
    /// </summary>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    /// <param name="a"></param>
    /// <returns></returns>
    public static Color WithCol(this Color origin, float? r = null, float? g = null, float? b = null, float? a = null)
    {
        // Each null channel keeps the origin's value; WithCol(a: 0.5f) on opaque white gives
        // (1,1,1,0.5).
        return new Color(r ?? origin.r, g ?? origin.g, b ?? origin.b, a ?? origin.a);
    }

    /// <summary>
    /// 转换16进制字符码到Color
    /// </summary>
    /// <param name="hexCode"></param>
    /// <returns></returns>
    public static Color HexToColor(this string hexCode)
    {
        // Only the parsed color is returned; the success flag from TryParseHtmlString is not
        // passed on, so the caller cannot tell whether hexCode parsed.
        ColorUtility.TryParseHtmlString(hexCode, out Color col);
        return col;
    }

    #endregion

    #region 其他扩展方法

    public static bool IsNullOrEmpty(this string value)
    {
        // Because this is an extension method it can be called on a null reference, and a null
        // string returns true rather than throwing.
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// 给文本设置字体大小
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static string WrapSizeDeco(this string origin, int size)
    {
        // For example "Hi".WrapSizeDeco(20) gives "<size=20>Hi</size>" as Unity rich text.
        return "<size=" + size + ">" + origin + "</size>";
    }

    /// <summary>
    /// 给文本设置颜色
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="hexCol"></param>
    /// <returns></returns>
    public static string WrapColorDeco(this string origin, string hexCol)
    {
        // The '#' is added here, so hexCol is passed without it; "Hi".WrapColorDeco("FF0000")
        // gives "<color=#FF0000>Hi</color>".
        return "<color=#" + hexCol + ">" + origin + "</color>";
    }

    public static string[] WrapColorDeco(this float[] origin, string hexCol)
    {
        // Produces one tagged string per float in the same order; an empty array gives an empty
        // result.
        string[] newOrigin = new string[origin.Length];
        for (int i = 0; i < origin.Length; i++)
        {
            // String concatenation formats the float with its default ToString.
            newOrigin[i] = "<color=#" + hexCol + ">" + origin[i] + "</color>";
        }

        return newOrigin;
    }

    /// <summary>
    /// 从列表随机抽取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="origin"></param>
    /// <returns></returns>
    public static T GetRandom<T>(this List<T> origin)
    {
        // With int arguments Random.Range excludes the upper bound, so the index runs from 0 to
        // Count-1. An empty list gives Range(0,0), which returns 0, and the indexer then throws.
        int index = UnityEngine.Random.Range(0, origin.Count);
        return origin[index];
    }

    /// <summary>
    /// 从数组随机抽取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="origin"></param>
    /// <returns></returns>
    public static T GetRandom<T>(this T[] origin)
    {
        // Same rule as the list overload; an empty array yields index 0 and an
        // IndexOutOfRangeException.
        int index = UnityEngine.Random.Range(0, origin.Length);
        return origin[index];
    }

    /// <summary>
    /// 从列表中随机抽取不同的n个元素
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="origin"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static List<T> GetSeveralRandom<T>(this List<T> origin, int count)
    {
        // Picks are drawn from a copy and removed as they are taken, so the caller's list is
        // untouched and no position is picked twice.
        List<T> tmpOrigin = new List<T>(origin);
        List<T> result = new List<T>();
        // Asking for more items than exist logs an error and returns an empty list rather than a
        // partial one. A count equal to Count returns every item in random order, and a count of
        // zero or less returns an empty list.
        if (count > origin.Count)
        {
            Debug.LogError("超出范围");
            return result;
        }
        int index;
        for (int i = 0; i < count; i++)
        {
            // The range shrinks after each removal; with 5 items and count 2, the first draw picks
            // from 0..4 and the second from 0..3 of what remains.
            index = UnityEngine.Random.Range(0, tmpOrigin.Count);
            result.Add(tmpOrigin[index]);
            tmpOrigin.RemoveAt(index);
        }

        return result;
    }

    /// <summary>
    /// 从字典随机抽取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="origin"></param>
    /// <returns></returns>
    public static KeyValuePair<T1, T2> GetRandomFromDic<T1, T2>(this Dictionary<T1, T2> origin)
    {
        // ToList copies every pair into a new list on each call before picking, and an empty
        // dictionary throws in the same way as the list overload.
        return origin.ToList().GetRandom();
    }

    /// <summary>
    /// 渐变图片
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="startAlpha">开启渐变时设置的透明度</param>
    /// <param name="endAlpha">结束渐变时设置的透明度</param>
    /// <param name="duration">渐变持续时间</param>
    /// <param name="completeAct">渐变结束执行的动作</param>
    public static void Fade(this SpriteRenderer origin, float startAlpha, float endAlpha, float duration = 0.5f, Action completeAct = null)
    {
        // Setting the alpha first makes the tween run from startAlpha to endAlpha, rather than
        // from whatever alpha the sprite had.
        origin.color = origin.color.WithCol(a: startAlpha);
        // Unlike the Image overload, this has no guard, so overlapping calls start parallel fades.
        origin.DOFade(endAlpha, duration).OnComplete(() => { completeAct?.Invoke(); });
    }


    #region AI收集研究数据所用到的工具

    public static string ToSci(this int origin)
    {
        // For example 2,500,000 gives 2.5 and "2.50M", while 150,000,000 gives 150 and "150M"
        // because the int cast drops the fraction.
        float value = origin / (1e+6f);

        // The comparison is strict, so exactly 1,000,000 gives 1.0, falls through to the K branch
        // and prints "1000K".
        if (value > 1f)
        {
            if (value >= 100)
            {
                return string.Format("{0}M", (int)value);
            }
            else
            {
                return string.Format("{0:F2}M", value);
            }
        }

        // For example 12,345 gives 12.345 and "12.35K". Values up to 1000, including negatives,
        // fail both checks and print as plain integers.
        value = origin / 1000f;
        if (value > 1f)
        {
            if (value >= 100)
            {
                return string.Format("{0}K", (int)value);
            }
            else
            {
                return string.Format("{0:F2}K", value);
            }
        }

        return origin.ToString();
    }

    public static string[] ToStringArray(this int[] origin)
    {
        // Each element is formatted with its default ToString, in the same order as the input.
        string[] result = new string[origin.Length];
        for (int i = 0; i < origin.Length; i++)
        {
            result[i] = origin[i].ToString();
        }

        return result;
    }

    public static string[] ToStringArray(this float[] origin)
    {
        // Float formatting follows the current culture's default ToString, so decimal separators
        // can differ between machines.
        string[] result = new string[origin.Length];
        for (int i = 0; i < origin.Length; i++)
        {
            result[i] = origin[i].ToString();
        }

        return result;
    }

    public static void SetElement<T1, T2>(this Dictionary<T1, T2> origin, T1 key, T2 value)
    {
        // Overwrites an existing key and adds a new one, so a repeated key never throws.
        if (origin.ContainsKey(key))
        {
            origin[key] = value;
        }
        else
        {
            origin.Add(key, value);
        }
    }


    public static void SetActive_Check(this GameObject origin, bool isActive)
    {
        // XOR is true only when the requested state differs from activeSelf, so SetActive is
        // called only on an actual change. activeSelf ignores the state of parent objects.
        if (isActive ^ origin.activeSelf)
        {
            origin.SetActive(isActive);
        }
    }

    public static string ToPercentage(this float origin)
    {
        // For example 0.256 becomes 25.6, rounds to 26 and gives "26%". RoundToInt sends .5 to the
        // even neighbour, so 0.125 gives "12%".
        return (Mathf.RoundToInt(origin * 100)) + "%";
    }
    #endregion

    #endregion

    #region 使用DoTween的工具
    public static void ColorTune(this Text text, Color tunedCol, float duration = 0.5f, Action completeAct = null)
    {
        // The color read here is the one the tween returns to, so calling again while a tune is
        // running returns to the partly tinted color.
        Color originalCol = text.color;
        text.color = tunedCol;
        text.DOColor(originalCol, duration).SetEase(Ease.InCubic).OnComplete(() => { completeAct?.Invoke(); });
    }

    /// <summary>
    /// Holds the last fade tween for each Image. An entry is replaced on the next fade rather than
    /// removed.
    /// </summary>
    private static Dictionary<Image, Tween> imgFadeTween = new Dictionary<Image, Tween>();
    /// <summary>
    /// 渐变图片
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="startAlpha">开启渐变时设置的透明度</param>
    /// <param name="endAlpha">结束渐变时设置的透明度</param>
    /// <param name="duration">渐变持续时间</param>
    /// <param name="completeAct">渐变结束执行的动作</param>
    public static void Fade(this Image image, float startAlpha, float endAlpha, float duration = 0.5f, Action completeAct = null)
    {
        // While this image's previous fade is still active, the call does nothing, and its
        // completeAct never runs. A finished or killed tween lets a new fade start.
        if(imgFadeTween.ContainsKey(image) && imgFadeTween[image].IsActive())
        {
            return;
        }

        image.color = image.color.WithCol(a: startAlpha);
        Tween tween = image.DOFade(endAlpha, duration).OnComplete(() => { completeAct?.Invoke(); });
        // The indexer adds or replaces this image's entry.
        imgFadeTween[image] = tween;
    }

    /// <summary>
    /// 渐变文本
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="startAlpha">开启渐变时设置的透明度</param>
    /// <param name="endAlpha">结束渐变时设置的透明度</param>
    /// <param name="duration">渐变持续时间</param>
    /// <param name="completeAct">渐变结束执行的动作</param>
    public static void Fade(this Text text, float startAlpha, float endAlpha, float duration = 0.5f, Action completeAct = null)
    {
        // There is no guard here, so a second Fade on the same Text runs alongside the first.
        text.color = text.color.WithCol(a: startAlpha);
        text.DOFade(endAlpha, duration).OnComplete(() => { completeAct?.Invoke(); });
    }

    /// <summary>
    /// 渐变画布组
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="startAlpha">开启渐变时设置的透明度</param>
    /// <param name="endAlpha">结束渐变时设置的透明度</param>
    /// <param name="duration">渐变持续时间</param>
    /// <param name="completeAct">渐变结束执行的动作</param>
    public static void Fade(this CanvasGroup origin, float startAlpha, float endAlpha, float duration = 0.5f, Action completeAct = null)
    {
        // A CanvasGroup's alpha is set directly rather than through a color.
        origin.alpha = startAlpha;
        origin.DOFade(endAlpha, duration).OnComplete(() => { completeAct?.Invoke(); });
    }

    /// <summary>
    /// Shared length in seconds of the buff hint and closing hint effects.
    /// </summary>
    private static float buffHintDuration = 0.8f;
    private static Vector2 Vector2One = Vector2.one;
    /// <summary>
    /// Shared by BuffHint and BuffPunchHint for Image, so an active tween from either one blocks
    /// both.
    /// </summary>
    private static Dictionary<Image, Tween> imgScaleTween = new Dictionary<Image, Tween>();

    /// <summary>
    /// 体现增益图片获取的特效
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="completeAct"></param>
    public static void BuffHint(this Image origin, Vector2 originalScale, Action completeAct = null)
    {
        if (imgScaleTween.ContainsKey(origin) && imgScaleTween[origin].IsActive())
        {
            return;
        }
        // The image grows to 1.5 times its current scale and then eases to originalScale, not back
        // to its pre-call scale. With a current scale of 1 and a target of (1,1), it jumps to 1.5
        // and settles at 1 over 0.8 s.
        var currenScale = originalScale;
        origin.transform.localScale *= 1.5f;
        // This goes through the guarded Image Fade, so if another fade on the image is active, the
        // alpha change is skipped while the scale tween still runs.
        Fade(origin, 0.2f, 1f, buffHintDuration);
        // DOScale receives the Vector2 converted to a Vector3, so the target z scale is 0.
        Tween tween = origin.transform.DOScale(currenScale, buffHintDuration).SetEase(Ease.OutCubic).OnComplete(() => { completeAct?.Invoke(); });
        imgScaleTween[origin] = tween;
    }

    /// <summary>
    /// 体现增益图片获取的特效（遇但只要求重复抖）
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="completeAct"></param>
    public static void BuffPunchHint(this Image origin, Vector2 originalScale, Action completeAct = null)
    {
        if (imgScaleTween.ContainsKey(origin) && imgScaleTween[origin].IsActive())
        {
            return;
        }

        var currenScale = originalScale;
        // Punches by a quarter of unit scale for 0.5 s with vibrato 10. On completion the scale is
        // set back to originalScale explicitly.
        Tween tween = origin.transform.DOPunchScale(Vector3.one/4, 0.5f, 10).OnComplete(() => {
            {
                origin.transform.localScale = currenScale;
                completeAct?.Invoke();
            }
        });
        imgScaleTween[origin] = tween;
    }

    /// <summary>
    /// 使用富文本进行增益获取体现
    /// <paramref name="origin">原文本组件</paramref>
    /// <paramref name="isOriginalSizeOne">原文本尺寸是否为1</paramref>
    /// </summary>
    public static void BuffHint(this Text origin, Action completeAct = null, bool isOriginalSizeOne = true)
    {
        // With isOriginalSizeOne the target is unit scale; otherwise it is the current scale, read
        // before the 1.8× enlargement. A call made mid-tween in that mode therefore targets an
        // already enlarged scale.
        Vector2 currenScale = isOriginalSizeOne ? Vector3.one : origin.transform.localScale;
        origin.transform.localScale *= 1.8f;
        Fade(origin, 0.2f, 1f, buffHintDuration);
        origin.transform.DOScale(currenScale, buffHintDuration).SetEase(Ease.OutCubic).OnComplete(() => { completeAct?.Invoke(); });
    }


    public static void KillTween(this Tween origin, bool isComplete = false)
    {
        // Null-safe kill; passing isComplete true jumps the tween to its end before killing it,
        // which fires its OnComplete.
        if(origin != null && origin.IsActive())
        {
            origin.Kill(isComplete);
        }

    }


    #region 关闭书架触发的特效请求
    public static void ClosingBuffHint(this SpriteRenderer origin, float originScale = 1f, Action completeAct = null)
    {
        // Stops every tween on this transform, so an earlier scale tween cannot fight the reset
        // below. The sprite's color tween is not affected.
        origin.transform.DOKill();
        origin.transform.localScale = Vector2.one*originScale;
        origin.Fade(1f, 0f, buffHintDuration);
        // Grows from originScale to three times originScale while fading from opaque to clear;
        // with originScale 1 the scale goes from 1 to 3 over 0.8 s.
        origin.transform.DOScale(3 * originScale * Vector2.one, buffHintDuration).SetEase(Ease.OutCubic).OnComplete(() => { completeAct?.Invoke(); });
    }
    #endregion

    #region 用在产品刷新界面处
    public static void ChangingdividedText(this Text origin, int currentVal, int targetVal, int maxVal, float duration, bool isNeedColChange = true, Action completeAct = null)
    {
        // Green when the value rises; red when it falls or when currentVal equals targetVal.
        Color col = currentVal < targetVal ? Color.green : Color.red;
        // The tween drives this captured local. On each update the text is rebuilt as the
        // truncated value over maxVal, so 3→7 of 10 shows "3/10", "4/10" and so on up to "7/10".
        float tmpFloat = currentVal;
        if (isNeedColChange)
        {
            // ColorTune tints the text and eases it back over the same duration as the count.
            origin.ColorTune(col, duration);
        }

        DOTween.To(() => tmpFloat, x => tmpFloat = x, targetVal, duration).OnUpdate(() => { origin.text = (int)tmpFloat + "/" + maxVal; })
              .OnComplete(() => { completeAct?.Invoke(); });
    }
    #endregion

    #region 修改颜色的简易方法

    /// <summary>
    /// Alpha comes first here, unlike the Color overload's r,g,b,a order, so text.WithCol(0.5f)
    /// sets alpha, not red.
    /// </summary>
    public static void WithCol(this Text origin, float? a = null, float? r = null, float? g = null, float? b = null)
    {
        Color col = origin.color;
        col = new Color(r ?? col.r, g ?? col.g, b ?? col.b, a ?? col.a);
        origin.color = col;
    }

    /// <summary>
    /// Same parameter order as the Text overload; the Image's color is read, changed and written
    /// back.
    /// </summary>
    public static void WithCol(this Image origin, float? a = null, float? r = null, float? g = null, float? b = null)
    {
        Color col = origin.color;
        col = new Color(r ?? col.r, g ?? col.g, b ?? col.b, a ?? col.a);
        origin.color = col;
    }
    #endregion


    #endregion
}
