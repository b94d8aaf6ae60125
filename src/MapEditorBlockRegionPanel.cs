/*
 * Drives the editor's region-painting panel: while the mouse is held outside UI, the block under
 * the cursor gets the current brush region. The dropdown picks the brush and four toggles set the
 * unlock flags of regions 1 to 4, all through MapEditor. Show syncs the widgets from MapEditor and
 * turns on the region hints, and Hide turns them off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorBlockRegionPanel : MonoBehaviour
{
    #region 组件引用
    private Dropdown regionDropdown;
    private Toggle region1Toggle;
    private Toggle region2Toggle;
    private Toggle region3Toggle;
    private Toggle region4Toggle;
    #endregion

    #region Mono回调

    #endregion 

    #region 接口方法
    public void Init()
    {
        regionDropdown = transform.Find("RegionDropdown").GetComponent<Dropdown>();
        regionDropdown.onValueChanged.AddListener(OnRegionDropdownChanged);
        region1Toggle = transform.Find("Region1").GetComponent<Toggle>();
        region1Toggle.onValueChanged.AddListener(OnRegion1ToggleValueChanged);
        region2Toggle = transform.Find("Region2").GetComponent<Toggle>();
        region2Toggle.onValueChanged.AddListener(OnRegion2ToggleValueChanged);
        region3Toggle = transform.Find("Region3").GetComponent<Toggle>();
        region3Toggle.onValueChanged.AddListener(OnRegion3ToggleValueChanged);
        region4Toggle = transform.Find("Region4").GetComponent<Toggle>();
        region4Toggle.onValueChanged.AddListener(OnRegion4ToggleValueChanged);
    }

    /// <summary>
    /// Unity calls Update only while this object is active, so painting happens only between Show
    /// and Hide, on every frame the button is held.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButton(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            TryPaintRegionOnBlock();
        }
    }

    private void TryPaintRegionOnBlock()
    {
        Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 groundPos = new Vector3(worldMousePos.x, 0, worldMousePos.z + MapEditorCameraController.GetOffZ(worldMousePos.y));

        // Floored cell coordinates; out-of-range ones, including negatives, are ignored by
        // TryChangeBlockRegion.
        int refPosX = Mathf.FloorToInt(groundPos.x / EnvironmentManager.BlockSize);
        int refPosY = Mathf.FloorToInt(groundPos.z / EnvironmentManager.BlockSize);
        Framework.Singleton<MapEditor>.Instance.TryChangeBlockRegion(refPosX, refPosY);
    }
    #endregion

    #region 私有方法
    private void OnRegionDropdownChanged(int value)
    {
        // The dropdown's option index becomes the brush's region number, so option 0 paints region
        // 0.
        Framework.Singleton<MapEditor>.Instance.SwitchRegionBrush(value);
    }
    private void OnRegion1ToggleValueChanged(bool value)
    {
        // Toggle n sets unlock index n - 1, the element that region n uses.
        Framework.Singleton<MapEditor>.Instance.ChangeRegionUnlock(0, value);
    }
    private void OnRegion2ToggleValueChanged(bool value)
    {
        Framework.Singleton<MapEditor>.Instance.ChangeRegionUnlock(1, value);
    }
    private void OnRegion3ToggleValueChanged(bool value)
    {
        Framework.Singleton<MapEditor>.Instance.ChangeRegionUnlock(2, value);
    }
    private void OnRegion4ToggleValueChanged(bool value)
    {
        Framework.Singleton<MapEditor>.Instance.ChangeRegionUnlock(3, value);
    }
    #endregion

    /// <summary>
    /// The WithoutNotify setters keep this sync from calling ChangeRegionUnlock, which would
    /// repaint every block once per toggle.
    /// </summary>
    public void Show()
    {
        regionDropdown.SetValueWithoutNotify(Framework.Singleton<MapEditor>.Instance.CurrentRegionBrush);
        region1Toggle.SetIsOnWithoutNotify(Framework.Singleton<MapEditor>.Instance.RegionsUnlocked[0]);
        region2Toggle.SetIsOnWithoutNotify(Framework.Singleton<MapEditor>.Instance.RegionsUnlocked[1]);
        region3Toggle.SetIsOnWithoutNotify(Framework.Singleton<MapEditor>.Instance.RegionsUnlocked[2]);
        region4Toggle.SetIsOnWithoutNotify(Framework.Singleton<MapEditor>.Instance.RegionsUnlocked[3]);

                Framework.Singleton<MapEditorEnvironmentManager>.Instance.ShowAllBlockRegionHint();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
                Framework.Singleton<MapEditorEnvironmentManager>.Instance.HideAllBlockRegionHint();
        gameObject.SetActive(false);
    }
}
