/*
 * Product slot in a list. Awake finds its Icon, Amount, NameText and LackHint children by name,
 * and LoadItem fills in the icon, the localized name and optionally an amount. A legal pointer
 * click plays a sound and runs the action passed to the first LoadItem overload.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Framework;

public class SingleItemCtrl : MonoBehaviour, IPointerClickHandler
{
    private Image iconImg;
    private Text amountText;
    private Image lackHintImg;
    private LocalizationTextComponent nameText;

    private System.Action clickAction;

    private void Awake()
    {
        iconImg = transform.Find("Icon").GetComponent<Image>();
        amountText = transform.Find("Amount").GetComponent<Text>();
        nameText = transform.Find("NameText").GetComponent<LocalizationTextComponent>();
        lackHintImg = transform.Find("LackHint").GetComponent<Image>();
    }

    public void LoadItem(ProductData productData, int amount, System.Action clickAction)
    {
        // Kept for OnPointerClick; the other LoadItem overload leaves the stored action unchanged.
        this.clickAction = clickAction;

        SetItemAmount(amount);

        // The icon sprite is looked up by the product's IconName under Sprites/ProductIcon.
        iconImg.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(productData.IconName, "Sprites/ProductIcon");
        nameText.SetTextFormat(new System.Collections.Generic.List<LocalizationTextData>(1) { new LocalizationTextData(productData.NameKey, true) });
        nameText.OnLocalization();
    }

    public void LoadItem(ProductData productData)
    {
        // The amount label is blanked, so this overload shows only the icon and the name.
        amountText.text = string.Empty;

        iconImg.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(productData.IconName, "Sprites/ProductIcon");
        nameText.SetTextFormat(new System.Collections.Generic.List<LocalizationTextData>(1) { new LocalizationTextData(productData.NameKey, true) });
        nameText.OnLocalization();
    }

    public void SetItemAmount(int value)
    {
        // For a value of 5 the label reads ×5.
        amountText.text = string.Format("×{0}", value);
    }

    public void SetLackHintActive(bool isActive)
    {
        lackHintImg.gameObject.SetActive(isActive);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
            return;

        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        clickAction.Invoke();
    }
}
