/*
 * Shows one tappable image that plays the click sound and opens the offline resource view; Show
 * and Hide only toggle this view.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class OfflineIncomeUI_UILogic : UILogic
{
    public override void InitUI()
    {
        parentUIView.transform.Find("Image").GetComponent<ClickCheck>().OnClick.AddListener(OnClickImg);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    private void OnClickImg()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.ShowView<OfflineResourceUI>("OfflineResourceUI", "Tips");
    }
}
