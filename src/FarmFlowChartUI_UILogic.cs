/*
 * Toggles the farm flow chart panel with an animation that grows out of the help button. The help
 * button opens the chart by scaling Panel/Bg up from the button's position to its resting place.
 * Clicking the chart panel shrinks it back onto the button, deactivates the panel when that tween
 * ends and raises the parent's hide event. chartTweens holds the running tweens, so each toggle
 * can cancel the previous animation first.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class FarmFlowChartUI_UILogic : UILogic
{
    #region Ctrl Parameters
    private FarmFlowChartUI parentUI;
    private GameObject chartPanelChart;
    private Transform bgRoot;
    private RectTransform bgRootRect;
    private Button helpBtn;
    #endregion

    #region Other Variables

    private List<Tween> chartTweens = new List<Tween>(2);

    #endregion

    #region Base Methods

    public override void InitUI()
    {
        parentUI = parentUIView as FarmFlowChartUI;
        Transform tempTrans = parentUIView.transform;

        chartPanelChart = tempTrans.Find("Panel").gameObject;
        bgRoot = tempTrans.Find("Panel/Bg");
        bgRootRect = bgRoot.GetComponent<RectTransform>();
        helpBtn = tempTrans.Find("HelpBtn").GetComponent<Button>();

        helpBtn.onClick.AddListener(OnClickHelpBtn);

        chartPanelChart.GetComponent<ClickCheck>().OnClick.AddListener(HideCharObj);
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }
    #endregion

    #region Other Methods

    private void OnClickHelpBtn()
    {
        ShowChartObj();
    }

    public void ShowChartObj()
    {
        // Killing the other direction's tweens first stops the two animations from fighting.
        // DOTween's Kill does not run OnComplete, so a pending hide cannot deactivate the panel
        // after it has been reopened.
        for (int i = 0; i < chartTweens.Count; i++)
        {
            if (chartTweens[i] != null && chartTweens[i].IsActive())
            {
                chartTweens[i].Kill();
            }
        }
        chartTweens.Clear();

        helpBtn.gameObject.SetActive(false);
        chartPanelChart.SetActive_Check(true);
        // Bg starts at the help button with zero scale, then over 0.25 seconds grows to scale 1
        // and moves to local position zero.
        bgRoot.position = helpBtn.transform.position;
        bgRoot.localScale = Vector3.zero;
        chartTweens.Add(bgRoot.DOScale(1, 0.25f));
        chartTweens.Add(bgRootRect.DOLocalMove(Vector3.zero, 0.25f));
    }

    public void HideCharObj()
    {
        for (int i = 0; i < chartTweens.Count; i++)
        {
            if (chartTweens[i] != null && chartTweens[i].IsActive())
            {
                chartTweens[i].Kill();
            }
        }
        chartTweens.Clear();

        helpBtn.gameObject.SetActive(true);
        chartTweens.Add(bgRoot.DOScale(0, 0.25f));
        // The panel is deactivated only after the move finishes, so the shrink animation stays
        // visible.
        chartTweens.Add(bgRoot.DOMove(helpBtn.transform.position, 0.25f).OnComplete(delegate () { chartPanelChart.SetActive_Check(false); }));
        // The parent's event fires as the hide animation starts, not when it ends.
        parentUI.InvokeHideFarFlowChartEvent();
    }

    public void HideHelpBtn()
    {
        helpBtn.gameObject.SetActive(false);
    }

    public void ShowHelpBtn()
    {
        helpBtn.gameObject.SetActive(true);
    }

    #endregion
}
