/*
 * Mission panel view. It builds its logic, exposes the first mission's reward button for the
 * guide, and on a legal click hides itself and shows the bottom bar again.
 */
using Framework;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 任务界面。从底栏打开（底栏隐藏），关闭时恢复底栏
/// </summary>
public class MissionUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new MissionUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    /// <summary>
    /// 第一个任务的领奖按钮（引导用）
    /// </summary>
    public Button GetMissionGainRewardBtn()
    {
        // Index 0 picks the first mission entry held by the logic.
        return ((MissionUI_UILogic) UILogic).GetGainRewardBtn(0);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("MissionUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
    }
}
