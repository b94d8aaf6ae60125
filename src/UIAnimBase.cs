/*
 * Base for UI animations; subclasses keep tweens in tweenList and implement StartUIAnim.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public abstract class UIAnimBase : MonoBehaviour
{
    protected List<Tween> tweenList = new List<Tween>();
    public abstract void StartUIAnim();
    public virtual void HideUIAnim() { }
}
