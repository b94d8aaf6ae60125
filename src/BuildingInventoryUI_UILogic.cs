/*
 * Lists every building in the player's inventory as a vertical column of pooled entries. Show
 * activates the view and creates one entry per save record, and Hide deactivates it and returns
 * the entries to the pool. Entries are reused from a queue before any new prefab instance is made.
 */
using Data;
using Framework;
using System.Collections.Generic;
using Framework.Core;
using UnityEngine;

public class BuildingInventoryUI_UILogic : UILogic
{
    #region Field
    /// <summary>
    /// Shown entries, kept in the same order as the inventory records.
    /// </summary>
    private List<SingleBuildingInventoryCtrl> allShowingBuildingInventories = new List<SingleBuildingInventoryCtrl>();
    private Queue<SingleBuildingInventoryCtrl> allBuildingInventoryPool = new Queue<SingleBuildingInventoryCtrl>();

    private Transform buildingItemRoot;

    private BuildingInventoryUI _buildingInventoryUI;
    #endregion

    #region Method
    public override void InitUI()
    {
        _buildingInventoryUI = parentUIView as BuildingInventoryUI;
        Transform _uiTrans = parentUIView.transform;
        buildingItemRoot = _uiTrans.Find("Bg");
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        LoadAllBuildingInventory();
        SDKManager.Instance.RabbitLayoutListOpen();
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
        RecycleAllBuildingInventoryCtrls();
        SDKManager.Instance.RabbitLayoutListClose();
    }




    /// <summary>
    /// Load all player's building in inventory
    /// </summary>
    private void LoadAllBuildingInventory()
    {
        List<BuildingPlaceSaveData> buildingDatas = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).AllBuildingInInventory;
        for (int i = 0; i < buildingDatas.Count; i++)
        {
            SingleBuildingInventoryCtrl buildingInventory = GetBuildingInventoryCtrl();
            buildingInventory.LoadBuilding(buildingDatas[i]);
            allShowingBuildingInventories.Add(buildingInventory);

            // Positions each entry by its index in the inventory list.
            buildingInventory.transform.localPosition = new Vector3(0, CalculateBuildingInfoLocalPosY(i), 0);
        }
    }

    /// <summary>
    /// Calculate the Y position of a building info by its index
    /// </summary>
    private float CalculateBuildingInfoLocalPosY(int index)
    {
        // With top padding 300 and spacing 120, index 2 sits at y = 60, so entries step downward.
        return _buildingInventoryUI.ListTopPadding - _buildingInventoryUI.ListSpacingY * index;
    }

    /// <summary>
    /// Get a BuildingInventory game object
    /// </summary>
    private SingleBuildingInventoryCtrl GetBuildingInventoryCtrl()
    {
        // Reuses a hidden entry when one is available; otherwise it creates a new instance under
        // the Bg child.
        if (allBuildingInventoryPool.Count > 0)
        {
            var buildingInventory = allBuildingInventoryPool.Dequeue();
            buildingInventory.gameObject.SetActive(true);
            return buildingInventory;
        }
        else
        {
            return ResourceManager.Instance.LoadPrefabInstance("SingleBuildingInventory", "Prefabs/UIPart", buildingItemRoot, true).GetComponent<SingleBuildingInventoryCtrl>();
        }
    }

    /// <summary> 
    /// Recycle all SingleBuildingInventoryCtrl
    /// </summary>
    private void RecycleAllBuildingInventoryCtrls()
    {
        // Returns every shown entry to the pool and clears the list, so the next Show places
        // entries again from index 0.
        if (allShowingBuildingInventories.Count > 0)
        {
            for (int i = 0; i < allShowingBuildingInventories.Count; i++)
            {
                allShowingBuildingInventories[i].gameObject.SetActive(false);
                allBuildingInventoryPool.Enqueue(allShowingBuildingInventories[i]);
            }
            allShowingBuildingInventories.Clear();
        }
    }
    #endregion
}
