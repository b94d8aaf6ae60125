/*
 * Shows a localized hint: ShowMessageHint loads a localization key, and Show and Hide toggle the
 * view through SetActive_Check.
 */
using Framework;
using UnityEngine;

public class MessageHintUI_UILogic : UILogic
{
    private LocalizationTextComponent contentText;

    public override void InitUI()
    {
        var tran = parentUIView.transform;
        contentText = tran.Find("Bg/ContentText").GetComponent<LocalizationTextComponent>();
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive_Check(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive_Check(false);
    }

    public void ShowMessageHint(string key)
    {
        // The key is set first, so the OnLocalization call that follows renders the new text right
        // away.
        contentText.SetTextFormat(new LocalizationTextData(key, true));
        contentText.OnLocalization();
    }
}
