/*
 * Pops in the inventory background. Reset kills running tweens and hides bgCG at zero scale, then
 * the panel fades in over 0.15 s and scales up with an overshoot over 0.3 s.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InventoryUI_UIAnim : UIAnimBase
{
    public CanvasGroup bgCG;

    public override void StartUIAnim()
    {
        Reset();

        StopAllCoroutines();
        StartCoroutine(StartAnimCo());
    }

    private void Reset()
    {
        foreach (var tween in tweenList)
        {
            tween.KillTween(false);
        }

        tweenList.Clear();

        bgCG.alpha = 0;
        bgCG.interactable = false;
        bgCG.transform.localScale = Vector3.zero;
    }

    private IEnumerator StartAnimCo()
    {
        // Input is enabled only once the fade finishes.
        tweenList.Add(bgCG.DOFade(1, 0.15f).OnComplete(() => { bgCG.interactable = true; }));
        tweenList.Add(bgCG.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));

        yield return new UnityEngine.WaitForSeconds(0.2f);
    }
}
