/*
 * In-game error log with a collapsible panel. Root holds the text and its clear and hide buttons,
 * and OpenBtn is shown whenever Root is hidden. OnErrorOccur appends each message and forces the
 * panel open.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

/// <summary>
/// 游戏中报错日志界面
/// </summary>
public class ErrorLogUI_UILogic : UILogic
{
    private Text contentText;

    private GameObject rootObj;

    private Button openBtn;

    public override void InitUI()
    {
        var trans = parentUIView.transform;
        
        rootObj = trans.Find("Root").gameObject;
        
        contentText = trans.Find("Root/Mask/Content").GetComponent<Text>();
        
        trans.Find("Root/ClearBtn").GetComponent<Button>().onClick.AddListener(OnClickClearBtn);
        
        trans.Find("Root/HideBtn").GetComponent<Button>().onClick.AddListener(OnClickHideBtn);

        openBtn = trans.Find("OpenBtn").GetComponent<Button>();
        openBtn.onClick.AddListener(OnClickOpenBtn);
    }
    
    public override void Show()
    {
        openBtn.gameObject.SetActive(true);
        this.rootObj.SetActive(false);
        
        parentUIView.gameObject.SetActive(true);
    }
    
    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void OnErrorOccur(string errorMessage)
    {
        // Wipes everything once the text passes 5000 characters, then appends. The log therefore
        // holds at most 5000 characters plus one message, and earlier messages are lost rather
        // than trimmed.
        if (contentText.text.Length > 5000)
        {
            contentText.text = string.Empty;
        }
        
        // Appended as-is with no separator, so any line break must come with the message.
        contentText.text += errorMessage;
        
        this.rootObj.SetActive(true);
        openBtn.gameObject.SetActive(false);
    }

    void OnClickClearBtn()
    {
        contentText.text = string.Empty;
    }

    void OnClickHideBtn()
    {
        this.rootObj.gameObject.SetActive(false);
        openBtn.gameObject.SetActive(true);
    }

    void OnClickOpenBtn()
    {
        this.rootObj.gameObject.SetActive(true);
        openBtn.gameObject.SetActive(false);
    }
}
