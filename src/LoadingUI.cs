using Framework;

/// <summary>
/// 加载界面；进度由 Game 通过 LoadingUI_UILogic.SetProgress 推进
/// </summary>
public class LoadingUI : UIView
{
    protected override UILogic GetUILogic()
    {
        return new LoadingUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }
}
