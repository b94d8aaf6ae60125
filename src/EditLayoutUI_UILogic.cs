/*
 * Drives the edit-layout screen's three buttons. Complete and recycle forward to
 * EnvironmentSystem, and the inventory button opens BuildingInventoryUI. Show resets the buttons
 * so recycle is hidden and complete and inventory are shown. The public setters let other code
 * change each button while the screen is open.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using Framework.Core;

/// <summary>
/// 编辑布局界面
/// </summary>
public class EditLayoutUI_UILogic : UILogic
{
    /// <summary>
    /// Cached in InitUI so the setters can toggle them later without searching the hierarchy.
    /// </summary>
    Button recycleBtn, completeBtn, buildingInventoryBtn;

    public override void InitUI()
    {
        var trans = parentUIView.transform;
        recycleBtn = trans.Find("RecycleBtn").GetComponent<Button>();
        recycleBtn.onClick.AddListener(OnClickRecycleBtn);

        completeBtn = trans.Find("CompleteBtn").GetComponent<Button>();
        completeBtn.onClick.AddListener(OnClickCompleteBtn);

        buildingInventoryBtn = trans.Find("BuildingInventoryBtn").GetComponent<Button>();
        buildingInventoryBtn.onClick.AddListener(OnClickInventoryBtn);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);

        SetRecycleBtnActiveStatus(false);
        SetCompleteBtnActiveStatus(true);
        SetBuildingInventoryBtnActiveStatus(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void SetRecycleBtnActiveStatus(bool isActive)
    {
        recycleBtn.gameObject.SetActive(isActive);
    }

    public void SetCompleteBtnActiveStatus(bool isActive)
    {
        completeBtn.gameObject.SetActive(isActive);
    }

    public void SetBuildingInventoryBtnActiveStatus(bool isActive)
    {
        buildingInventoryBtn.gameObject.SetActive(isActive);
    }

    void OnClickCompleteBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment)
            .EndEditLayout();
    }

    void OnClickRecycleBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        SingletonDontDestroy<CALRENOFrame>.Instance.System
            .GetSystem<EnvironmentSystem>(SystemFlag.Environment)
            .RecycleCurrentChosenBuilding();
    }

    void OnClickInventoryBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");

        SingletonDontDestroy<UIManager>.Instance.ShowView<BuildingInventoryUI>("BuildingInventoryUI", "Tips");

        // Hides complete and inventory while the inventory view is open. Nothing in this class
        // brings them back except Show or the public setters.
        SetCompleteBtnActiveStatus(false);
        SetBuildingInventoryBtnActiveStatus(false);
    }
}
