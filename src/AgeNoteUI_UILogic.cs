/*
 * Shows or hides its view by toggling the GameObject; InitUI sets nothing up.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class AgeNoteUI_UILogic : UILogic
{

    public override void InitUI()
    {

    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }
}
