/*
 * Edits the map's size. Init binds two input fields and a verify button, Show fills the fields
 * from the MapEditor's current map, and the button sends the parsed width and height back to the
 * editor.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class MapAttrPanel : MonoBehaviour
{
    InputField widthInputField;
    InputField heightInputField;
    public void Init()
    {
        // Init must run before Show, because Show writes to these fields.
        widthInputField = transform.Find("MapWidthInput").GetComponent<InputField>();
        heightInputField = transform.Find("MapHeightInput").GetComponent<InputField>();

        transform.Find("VarifyMapBtn").GetComponent<Button>().onClick.AddListener(OnClickVarifyMapBtn);
    }
    public void Show()
    {
        gameObject.SetActive(true);
        widthInputField.text = Singleton<MapEditor>.Instance.CurrentMapData.Width.ToString();
        heightInputField.text = Singleton<MapEditor>.Instance.CurrentMapData.Height.ToString();
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnClickVarifyMapBtn()
    {
        // int.Parse throws on empty or non-integer text, so OnMapSizeChanged is reached only with
        // two whole numbers.
        int width = int.Parse(widthInputField.text);
        int height = int.Parse(heightInputField.text);

        Singleton<MapEditor>.Instance.OnMapSizeChanged(width, height);
    }
}
