/*
 * Cargo list view backed by TruckCargoListUI_UILogic; Hide runs the base hide first and then has
 * the logic recycle all cases.
 */
using Framework;

/// <summary>
/// 卡车货物列表。每次显示都会重新加载全部货物，所以隐藏时回收
/// </summary>
public class TruckCargoListUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new TruckCargoListUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public override void Hide()
    {
        base.Hide();
        ((TruckCargoListUI_UILogic) UILogic).RecycleAllCases();
    }
}
