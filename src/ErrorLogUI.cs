/*
 * Safe-area-adjusted view that receives error message text through OnErrorOccur and passes it
 * unchanged to its logic.
 */
using Framework;
using UnityEngine.UI;

public class ErrorLogUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new ErrorLogUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }

    public void OnErrorOccur(string errorMessage)
    {
        ((ErrorLogUI_UILogic) UILogic).OnErrorOccur(errorMessage);
    }
}
