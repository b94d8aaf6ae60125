/*
 * Shows one building to unlock: its icon, its localized name and the unlock amount as a plain
 * number. Init must run before LoadBuilding because the widget references are cached there, not in
 * Awake.
 */
using UnityEngine.UI;
using Framework;

public class UnlockBuildingCtrl : UnityEngine.MonoBehaviour
{
    private Image buildingIconImg;
    private LocalizationTextComponent nameText;
    private Text unlockAmountText;

    public void Init()
    {
        // The icon Image sits on this object itself; the name and amount widgets are children.
        buildingIconImg = GetComponent<Image>();
        nameText = transform.Find("Name").GetComponent<LocalizationTextComponent>();
        unlockAmountText = transform.Find("Amount").GetComponent<Text>();
    }

    public void LoadBuilding(string buildingCode, int unlockAmount)
    {
        BuildingData buildingData = DataManager.Instance.GetBuildingData(buildingCode);

        buildingIconImg.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(buildingData.BuildingIcon, "Sprites/BuildingIcon");

        nameText.SetTextFormat(new System.Collections.Generic.List<LocalizationTextData>() { new LocalizationTextData(buildingData.NameKey, true) });
        nameText.OnLocalization();
        unlockAmountText.text = unlockAmount.ToString();
    }
}
