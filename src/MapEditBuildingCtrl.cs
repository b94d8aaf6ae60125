/*
 * Provides one building row in a region's list: it shows a RegionBuildData's code and reference
 * coordinates, writes edited coordinates back through MapEditor, and passes the delete button on
 * to the owning region control. Init must run before LoadBuildingInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditBuildingCtrl : MonoBehaviour
{
    #region 私有字段
    private MapEditorRegionCtrl parentCtrl;
    private RegionBuildData _buildData;
    #endregion

    #region 组件引用
    private InputField xInput;
    private InputField yInput;
    private Text buildingNameText;

    #endregion

    #region 接口方法
    /// <summary>
    /// Keeps the parent control that handles deletion; both coordinate fields share one end-edit
    /// handler.
    /// </summary>
    public void Init(MapEditorRegionCtrl parentCtrl)
    {
        this.parentCtrl = parentCtrl;

        xInput = transform.Find("SingleBuildingInfo/XInput").GetComponent<InputField>();
        xInput.onEndEdit.AddListener(EndInputCordinate);
        yInput = transform.Find("SingleBuildingInfo/YInput").GetComponent<InputField>();
        yInput.onEndEdit.AddListener(EndInputCordinate);
        buildingNameText = transform.Find("SingleBuildingInfo/BuildingName").GetComponent<Text>();
        transform.Find("SingleBuildingInfo/DeleteBtn").GetComponent<Button>().onClick.AddListener(OnClickDeleteBtn);
    }

    public void LoadBuildingInfo(RegionBuildData buildData)
    {
        this._buildData = buildData;
        buildingNameText.text = buildData.BuildingCode;
        // Set without notify so that loading does not trigger a position change.
        xInput.SetTextWithoutNotify(buildData.RefPosX.ToString());
        yInput.SetTextWithoutNotify(buildData.RefPosY.ToString());
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// Reads both fields whichever was edited; int.Parse throws a FormatException when either holds
    /// text that is not an integer, such as an empty field.
    /// </summary>
    private void EndInputCordinate(string value)
    {
        int xValue = int.Parse(xInput.text);
        int yValue = int.Parse(yInput.text);
        Framework.Singleton<MapEditor>.Instance.ChangeBuildingPosition(_buildData, xValue, yValue);
    }

    private void OnClickDeleteBtn()
    {
        parentCtrl.DeleteBuilding(_buildData);
    }
    #endregion
}
