/*
 * One cargo slot in a truck's cargo list. LoadItem stores the product code and shows its icon. A
 * click hands this slot back to the parent list, which can read ItemCode to sell that single item.
 * Init must run first, since it sets iconImg and the parent.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CargoCaseCtrl : MonoBehaviour, IPointerClickHandler
{
    public string ItemCode;
    private Image iconImg;
    private TruckCargoListUI_UILogic parentUILogic;

    public void Init(TruckCargoListUI_UILogic parentUILogic)
    {
        this.parentUILogic = parentUILogic;
        iconImg = transform.Find("Icon").GetComponent<Image>();
    }

    public void LoadItem(string productCode)
    {
        ItemCode = productCode;
        ProductData currentData = DataManager.Instance.GetProductData(productCode);
        iconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(currentData.IconName, "Sprites/ProductIcon", true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks from pointer ids that IsPointerLegal rejects are dropped.
        if (!Extension.IsPointerLegal(eventData.pointerId)) return;
        parentUILogic.OnClickTryToSoldSingleItem(this);
    }
}
