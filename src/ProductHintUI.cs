/*
 * A pooled floating product reward. Show positions it, loads the product's icon and writes the
 * amount. After 0.4 seconds it fades and rises 3 units over 1.4 seconds, about 1.8 seconds in all.
 * It then returns itself to ProductHintFactory.
 */
using Framework;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProductHintUI : MonoBehaviour
{
    private Image iconImg;
    private Text amountText;
    private bool isUsed;
    private CanvasGroup cg;

    private void Awake()
    {
        iconImg = transform.Find("Icon").GetComponent<Image>();
        amountText = transform.Find("Amount").GetComponent<Text>();
        cg = transform.GetComponent<CanvasGroup>();
    }

    public void Show(Vector3 position, string productCode, int amount)
    {
        // Stops a delay still pending from an earlier Show, so a reused hint restarts its timing.
        StopAllCoroutines();
        transform.position = position;
        cg.alpha = 1;
        ProductData data = DataManager.Instance.GetProductData(productCode);
        iconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(data.IconName, "Sprites/ProductIcon", true);
        // For example, an amount of 5 shows "+5". The raw integer is printed, with no price
        // formatting as in the coin hint.
        amountText.text = $"+{amount}";
        isUsed = true;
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
        // Skips the recycle if this instance was already returned, so it reaches the pool at most
        // once per Show.
        if (!isUsed) return;
        isUsed = false;
        Singleton<FactoryManager>.Instance.ProductHintFactory.RecycleInstance(this);
    }
}
