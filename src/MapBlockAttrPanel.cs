/*
 * Edits a single map block. A click in the scene picks the block, and the panel shows the block's
 * coordinates and a two-entry state dropdown. Changes to the dropdown are written back to the
 * MapEditor.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapBlockAttrPanel : MonoBehaviour
{
    Text blockCordinateText;
    Dropdown blockStatDropdown;
    public void Init()
    {
        blockCordinateText = transform.Find("CurrentBlockText").GetComponent<Text>();
        blockStatDropdown = transform.Find("Dropdown").GetComponent<Dropdown>();

        blockStatDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
    }

    private void Update()
    {
        // Unity calls Update only while the panel is active. Clicks over UI are ignored so that
        // using the dropdown doesn't also pick another block.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Singleton<MapEditor>.Instance.TrySetNewEditBlock(worldMousePos);
        }
    }
    public void Show()
    {
        gameObject.SetActive(true);
        // A negative index means no block is picked, and the fields then keep their previous
        // contents.
        if (Singleton<MapEditor>.Instance.CurrentEditBlockIndex >= 0)
        {
            LoadCurrentEditBlockInfo();
        }

        // Each Show adds a handler and only Hide removes one, so two Show calls without a Hide
        // between them would refresh twice per change.
        Singleton<MapEditor>.Instance.OnEditBlockChangeEvent += OnEditBlockChanged;
    }
    public void Hide()
    {
        gameObject.SetActive(false);

        Singleton<MapEditor>.Instance.OnEditBlockChangeEvent -= OnEditBlockChanged;
    }
    void OnEditBlockChanged()
    {
        LoadCurrentEditBlockInfo();
    }

    void LoadCurrentEditBlockInfo()
    {
        var refPos = Singleton<MapEditor>.Instance.GetCurrentEditBlockRefPos;
        blockCordinateText.text = string.Format("x：{0}，y：{1}", refPos.x, refPos.y);
        // True maps to entry 0 and false to entry 1. Setting the value without notification keeps
        // this refresh from firing OnDropdownValueChanged.
        blockStatDropdown.SetValueWithoutNotify(Singleton<MapEditor>.Instance.GetCurrentEditBlockStat() ? 0 : 1);
    }

    void OnDropdownValueChanged(int value)
    {
        Singleton<MapEditor>.Instance.ChangeCurrentEditBlockStat(value);
    }
}
