/*
 * One choosable product in a facility's formula list. LoadProduct remembers the facility's save
 * data and a product code and shows that product's name and icon. The choose button passes both
 * back to ProductionSystem.ConfirmChangeFacilityProductFormula. LoadProduct must run before any
 * click, since the handler reads the stored fields.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SingleFormulaItemCtrl : MonoBehaviour
{
    private string productCode;
    private BuildingPlaceSaveData buildingData;
    private LocalizationTextComponent nameText;
    private Image iconImg;

    private void Awake()
    {
        nameText = transform.Find("ItemName").GetComponent<LocalizationTextComponent>();
        iconImg = transform.Find("Bottom/Icon").GetComponent<Image>();
        transform.Find("ChooseBtn").GetComponent<Button>().onClick.AddListener(OnClickChooseBtn);
    }

    public void LoadProduct(BuildingPlaceSaveData buildingData, string productCode)
    {
        this.productCode = productCode;
        this.buildingData = buildingData;
        ProductData currdata = DataManager.Instance.GetProductData(productCode);
        nameText.SetTextFormat(
            new LocalizationTextData(currdata.NameKey, true));
        nameText.OnLocalization();
        iconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(currdata.IconName, "Sprites/ProductIcon", true);
    }

    /// <summary>
    /// The choice goes straight to ProductionSystem; this entry does not close or refresh the list
    /// itself.
    /// </summary>
    private void OnClickChooseBtn()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production)
            .ConfirmChangeFacilityProductFormula(buildingData, productCode);
    }
}
