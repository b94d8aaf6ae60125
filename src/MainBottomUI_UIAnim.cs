/*
 * Slides the bottom bar's three buttons into view. Reset kills running tweens and snaps each
 * button to HideBtnPoint's height, then StartAnimCo raises them in turn to ShowBtnPoint's height.
 * Only y changes; x and z stay as laid out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MainBottomUI_UIAnim : UIAnimBase
{
    public Transform buildingTF,layoutTF,formulaTF,HideBtnPoint, ShowBtnPoint;

    public override void StartUIAnim()
    {
        Reset();

        // Stops a run already in progress so its pending button moves don't start after the reset.
        StopAllCoroutines();
        StartCoroutine(StartAnimCo());
    }
    public override void HideUIAnim()
    {
        // Calls the base version, which does nothing.
        base.HideUIAnim();
    }
    private void Reset()
    {
        foreach (var tween in tweenList)
        {
            tween.KillTween(false);
        }

        tweenList.Clear();

        buildingTF.localPosition = new Vector3(buildingTF.localPosition.x, HideBtnPoint.localPosition.y, buildingTF.localPosition.z);
        layoutTF.localPosition = new Vector3(layoutTF.localPosition.x, HideBtnPoint.localPosition.y, layoutTF.localPosition.z);
        formulaTF.localPosition = new Vector3(formulaTF.localPosition.x, HideBtnPoint.localPosition.y, formulaTF.localPosition.z);
    }

    private IEnumerator StartAnimCo()
    {
        // Buttons rise one after another, 0.1 s apart, each over 0.4 s, so the last one lands
        // about 0.6 s after start.
        // Kept in tweenList so a restart's Reset kills them.
        tweenList.Add(buildingTF.DOLocalMoveY(ShowBtnPoint.localPosition.y, 0.4f));

        yield return new UnityEngine.WaitForSeconds(0.1f);
        tweenList.Add(layoutTF.DOLocalMoveY(ShowBtnPoint.localPosition.y, 0.4f));

        yield return new UnityEngine.WaitForSeconds(0.1f);
        tweenList.Add(formulaTF.DOLocalMoveY(ShowBtnPoint.localPosition.y, 0.4f));
    }
    /// <summary>
    /// Lowers the buttons in reverse order with an InBack ease over 0.5 s each; these tweens are
    /// not added to tweenList, so Reset does not kill them.
    /// </summary>
    private IEnumerator HideAnimCo()
    {
        formulaTF.DOLocalMoveY(HideBtnPoint.localPosition.y, 0.5f).SetEase(Ease.InBack);
        yield return new UnityEngine.WaitForSeconds(0.1f);
        layoutTF.DOLocalMoveY(HideBtnPoint.localPosition.y, 0.5f).SetEase(Ease.InBack);
        yield return new UnityEngine.WaitForSeconds(0.1f);
        buildingTF.DOLocalMoveY(HideBtnPoint.localPosition.y, 0.5f).SetEase(Ease.InBack);
    }
}
