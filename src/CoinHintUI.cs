/*
 * A pooled floating coin reward. Show places it, picks the icon for the source type, writes the
 * formatted value and starts the animation. After 0.4 seconds it fades out while rising 3 units
 * over 1.4 seconds; when that finishes, it returns itself to CoinHintFactory.
 */
using Framework;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinHintUI : SerializedMonoBehaviour
{
    /// <summary>
    /// Keyed by the sourceType passed to Show, and a missing key throws, as with any Dictionary
    /// lookup. It is serialized through Odin's SerializedMonoBehaviour.
    /// </summary>
    public Dictionary<int, Sprite> SourceTypeIcon;
    private Image iconImg;
    private Text coinText;
    private bool isUsed;
    private CanvasGroup cg;

    private void Awake()
    {
        iconImg = transform.Find("Icon").GetComponent<Image>();
        coinText = transform.Find("CoinAmount").GetComponent<Text>();
        cg = transform.GetComponent<CanvasGroup>();
    }

    public void Show(Vector3 hintPosition, string value, int sourceType)
    {
        // Cancels a start delay still pending from an earlier Show, so a reused instance restarts
        // its timing.
        StopAllCoroutines();
        iconImg.sprite = SourceTypeIcon[sourceType];
        cg.alpha = 1;
        isUsed = true;
        coinText.text = "+" + Price.PriceTranslation(value);
        transform.position = hintPosition;
        StartCoroutine(StartAnim());
    }

    private IEnumerator StartAnim()
    {
        yield return new UnityEngine.WaitForSeconds(0.4f);
        cg.DOFade(0, 1.4f);
        transform.DOMoveY(transform.position.y + 3, 1.4f).OnComplete(EndShow);
    }

    private void EndShow()
    {
        // isUsed stops the same instance from being recycled twice.
        if (!isUsed) return;
        isUsed = false;
        Singleton<FactoryManager>.Instance.CoinHintFactory.RecycleInstance(this);
    }
}
