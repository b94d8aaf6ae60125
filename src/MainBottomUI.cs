/*
 * Bottom bar view. Init caches its UIAnimBase so that every Show replays the bar's animation. Its
 * public methods show or hide the mission, layout and formula upgrade buttons and the new building
 * hint by casting UILogic to MainBottomUI_UILogic. The Get*Btn methods hand out those buttons,
 * while the mission hint object is toggled directly here.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面底栏。有任务完成时任务按钮上显示提示动画（MissionBtnHint），领完奖励后结束
/// </summary>
public class MainBottomUI : UIView
{
    public GameObject MissionBtnHint;

    private UIAnimBase uiAnimBase;

    protected override UILogic GetUILogic()
    {
        return new MainBottomUI_UILogic();
    }

    public override void Init()
    {
        base.Init();
        uiAnimBase = GetComponent<UIAnimBase>();
    }

    public override void Show()
    {
        base.Show();
        uiAnimBase.StartUIAnim();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        // Safe area adjustment is on, unlike the full-screen panels in this set, which return
        // false.
        return true;
    }

    public void ShowMissionBtn()
    {
        ((MainBottomUI_UILogic) UILogic).ShowMissionBtn();
    }

    public void HideMissionBtn()
    {
        ((MainBottomUI_UILogic) UILogic).HideMissionBtn();
    }

    /// <summary>
    /// 有任务完成：显示任务按钮并播放提示动画
    /// </summary>
    public void ActiveMissionBtn()
    {
        // The button is shown first, so on this path the hint never plays over a hidden button.
        ShowMissionBtn();
        MissionBtnHint.SetActive(true);
    }

    public void EndShowMissionBtnAnim()
    {
        // Only the hint object is turned off; the mission button stays as it was.
        MissionBtnHint.SetActive(false);
    }

    public void ShowLayoutBtn()
    {
        ((MainBottomUI_UILogic) UILogic).ShowLayoutBtn();
    }

    public void HideLayoutBtn()
    {
        ((MainBottomUI_UILogic) UILogic).HideLayoutBtn();
    }

    public void ShowFormulaUpgradeBtn()
    {
        ((MainBottomUI_UILogic) UILogic).ShowFormulaUpgradeBtn();
    }

    public void HideFormulaUpgradeBtn()
    {
        ((MainBottomUI_UILogic) UILogic).HideFormulaUpgradeBtn();
    }

    public void ShowNewBuildingHint()
    {
        ((MainBottomUI_UILogic) UILogic).ShowNewBuildingHint();
    }

    public void HideNewBuildingHint()
    {
        ((MainBottomUI_UILogic) UILogic).HideNewBuildingHint();
    }

    public Button GetCreateBuildingBtn()
    {
        return ((MainBottomUI_UILogic) UILogic).BuildingPanelBtn;
    }

    public Button GetFormulaUpgradeBtn()
    {
        return ((MainBottomUI_UILogic) UILogic).FormulaUpgradeBtn;
    }

    public Button GetMissionBtn()
    {
        return ((MainBottomUI_UILogic) UILogic).MissionBtn;
    }
}
