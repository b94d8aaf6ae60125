/*
 * Entry view that creates OfflineIncomeUI_UILogic as its logic and opts into automatic safe-area
 * adjustment.
 */
using Framework;

/// <summary>
/// 未领取的离线收益入口，点击打开领取弹窗
/// </summary>
public class OfflineIncomeUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new OfflineIncomeUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }
}
