/*
 * Shows a guide dialogue whose single hint line is replaced by a localization key.
 */
using Framework;
using UnityEngine;

public class GuideDialogueUI_UILogic : UILogic
{
    private LocalizationTextComponent hintText;

    public override void InitUI()
    {
        var panelTrans = parentUIView.transform;
        hintText = panelTrans.Find("Bg/Hint").GetComponent<LocalizationTextComponent>();
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void LoadHint(string key)
    {
        // Replaces the whole format with one localized key, then refreshes the text immediately.
        hintText.SetTextFormat(new LocalizationTextData(key, true));
        hintText.OnLocalization();
    }
}
