/*
 * A view whose behaviour lives in CheatUI_UILogic; it opts into safe-area adjustment.
 */
using Framework;

public class CheatUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new CheatUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }
}
