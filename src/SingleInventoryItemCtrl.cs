/*
 * One row of the item inventory. Awake finds the icon, the localized name and the amount text, and
 * LoadItem looks up the product by code and fills them in. The row keeps no state, so it can be
 * reloaded with any product.
 */
using Framework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SingleInventoryItemCtrl : MonoBehaviour
{
    private Image iconImg;
    private Text amountText;
    private LocalizationTextComponent nameText;

    private void Awake()
    {
        iconImg = transform.Find("Icon").GetComponent<Image>();
        nameText = transform.Find("Name").GetComponent<LocalizationTextComponent>();
        amountText = transform.Find("Amount").GetComponent<Text>();
    }

    public void LoadItem(string productCode, int amount)
    {
        ProductData currdata = DataManager.Instance.GetProductData(productCode);
        nameText.SetTextFormat(
            new LocalizationTextData(currdata.NameKey, true));
        nameText.OnLocalization();
        iconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(currdata.IconName, "Sprites/ProductIcon", true);
        // For example, an amount of 12 shows "×12".
        amountText.text = $"×{amount}";
    }
}
