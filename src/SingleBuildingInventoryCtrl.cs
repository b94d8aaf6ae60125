/*
 * One stored building in the inventory list. LoadBuilding keeps the placement save data and shows
 * the building's icon, name, level and description, plus the icon of the product named in that
 * save data. The place button asks EnvironmentSystem to place this stored building and reports it
 * to SDKManager. The click reads CurrentData, so LoadBuilding must come first.
 */
using Data;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SingleBuildingInventoryCtrl : MonoBehaviour
{
    private Image iconImg;
    private LocalizationTextComponent nameText;
    private LocalizationTextComponent levelText;
    private Image productImg;
    private LocalizationTextComponent desText;
    /// <summary>
    /// Public so the list can tell which stored building this entry holds; only LoadBuilding sets
    /// it.
    /// </summary>
    public BuildingPlaceSaveData CurrentData { get; private set; }

    private void Awake()
    {
        transform.Find("PlaceBtn").GetComponent<Button>().onClick.AddListener(OnClickPlaceBtn);
        iconImg = transform.Find("Bottom/Icon").GetComponent<Image>();
        nameText = transform.Find("Name").GetComponent<LocalizationTextComponent>();
        levelText = transform.Find("Level").GetComponent<LocalizationTextComponent>();
        // Two slots, the label key first and then the value. The value starts empty, and
        // LoadBuilding only ever writes slot 1.
        levelText.SetTextFormat(
            new LocalizationTextData("LEVEL:", true),
            new LocalizationTextData(string.Empty));
        productImg = transform.Find("ProductBottom/Icon").GetComponent<Image>();
        desText = transform.Find("Des").GetComponent<LocalizationTextComponent>();
    }

    public void LoadBuilding(BuildingPlaceSaveData placeData)
    {
        CurrentData = placeData;
        BuildingData currdata = DataManager.Instance.GetBuildingData(placeData.BuildingCode);
        iconImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(currdata.BuildingIcon, "Sprites/BuildingIcon", true);
        nameText.SetTextFormat(new LocalizationTextData(currdata.NameKey, true));
        nameText.OnLocalization();
        // For example, level 3 puts "3" in slot 1 next to the LEVEL: label.
        levelText.ChangeTextFormat(1, placeData.BuildingLevel.ToString());
        levelText.OnLocalization();
        // The product icon comes from the save data's ProductCode, not from the building's static
        // data.
        ProductData produceCurrdata = DataManager.Instance.GetProductData(placeData.ProductCode);
        productImg.sprite = SingletonDontDestroy<ResourceManager>
            .Instance
            .LoadSpriteAsset(produceCurrdata.IconName, "Sprites/ProductIcon", true);
        desText.SetTextFormat(new LocalizationTextData(currdata.DesKey, true));
        desText.OnLocalization();
    }

    private void OnClickPlaceBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment)
            .TryPlaceBuildingFromInventory(CurrentData);
        SingletonDontDestroy<SDKManager>.Instance.RabbitLayoutListSelect(CurrentData);
    }
}
