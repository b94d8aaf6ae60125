/*
 * Manages the UI list of buildings for the region given by RegionIndex. Each RegionBuildData gets
 * one row from a pooled prefab, and every add or delete goes to the MapEditor singleton before the
 * list changes. Init must run first, since it caches the code input field and the RectTransform
 * and wires the add button. After each change the layout of this list and of the parent
 * MapRegionPanel is rebuilt at once, so sizes update in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapEditorRegionCtrl : MonoBehaviour
{
    private MapRegionPanel parentPanel;

    public int RegionIndex;
    /// <summary>
    /// Maps each building data object to its row. Add throws if the same data object is listed
    /// twice.
    /// </summary>
    private Dictionary<RegionBuildData, MapEditBuildingCtrl> allShowingBuildingCtrls = new Dictionary<RegionBuildData, MapEditBuildingCtrl>(3);
    public GameObject InitBuildingListPrefab;

    private InputField buildingCodeInput;
    private Queue<MapEditBuildingCtrl> allBuildingPool = new Queue<MapEditBuildingCtrl>(3);

    RectTransform m_RectTransform;


    public void Init(MapRegionPanel parentPanel)
    {
        this.parentPanel = parentPanel;
        buildingCodeInput = transform.Find("AddNewBuilding/BuildingCodeInput").GetComponent<InputField>();

        transform.Find("AddNewBuilding").GetComponent<Button>().onClick.AddListener(OnClickAddNewBuilding);

        m_RectTransform = GetComponent<RectTransform>();
    }

    public void LoadRegionInfo()
    {
        RegionData regionData = Framework.Singleton<MapEditor>.Instance.CurrentMapData.GetRegionDataByIndex(RegionIndex);
        for(int i=0;i< regionData.AllRegionBuildings.Count;i++)
        {
            MapEditBuildingCtrl buildingCtrl = GetMapEditBuildingCtrl();
            buildingCtrl.LoadBuildingInfo(regionData.AllRegionBuildings[i]);
            // SetSiblingIndex(count) keeps rows in data order at the top of this object's
            // children, ahead of other children such as AddNewBuilding.
            buildingCtrl.transform.SetSiblingIndex(allShowingBuildingCtrls.Count);
            allShowingBuildingCtrls.Add(regionData.AllRegionBuildings[i],buildingCtrl);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
    }

    /// <summary>
    /// 监听点击添加按钮事件
    /// </summary>
    private void OnClickAddNewBuilding()
    {
        string buildingCode = buildingCodeInput.text;
        // An illegal code adds nothing, but the layouts are still rebuilt below.
        if(Framework.Singleton<MapEditor>.Instance.IsBuildingCodeLegal(buildingCode))
        {
            RegionBuildData rbdata = new RegionBuildData(buildingCode);
            // The map data is updated first, and then the row is shown.
            Framework.Singleton<MapEditor>.Instance.AddNewBuilding(RegionIndex,rbdata);
            MapEditBuildingCtrl buildingCtrl = GetMapEditBuildingCtrl();
            buildingCtrl.LoadBuildingInfo(rbdata);
            buildingCtrl.transform.SetSiblingIndex(allShowingBuildingCtrls.Count);
            allShowingBuildingCtrls.Add(rbdata, buildingCtrl);
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
        parentPanel.ForceRebuildLayout();
    }

    private MapEditBuildingCtrl GetMapEditBuildingCtrl()
    {
        if(allBuildingPool.Count>0)
        {
            MapEditBuildingCtrl pooledCtrl= allBuildingPool.Dequeue();
            pooledCtrl.gameObject.SetActive(true);
            return pooledCtrl;
        }
        // Only newly created rows need Init(this). Pooled rows were set up when first made.
        MapEditBuildingCtrl buildingCtrl = Instantiate(InitBuildingListPrefab, transform).GetComponent<MapEditBuildingCtrl>();
        buildingCtrl.Init(this);
        return buildingCtrl;
    }
    public void DeleteBuilding(RegionBuildData buildData)
    {
        // The row lookups below throw KeyNotFoundException if buildData has no row.
        Framework.Singleton<MapEditor>.Instance.DeleteBuilding(RegionIndex,buildData);
        // The entry is hidden and put back in allBuildingPool for the next add.
        allShowingBuildingCtrls[buildData].gameObject.SetActive(false);
        allBuildingPool.Enqueue(allShowingBuildingCtrls[buildData]);
        allShowingBuildingCtrls.Remove(buildData);

        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
        parentPanel.ForceRebuildLayout();
    }
}
