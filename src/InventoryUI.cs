/*
 * Inventory panel view. Init caches the UIAnimBase on the same object, and Show uses it to play
 * the opening animation, so Init must run before Show. A legal click closes the panel, reshows the
 * bottom bar and restores the top bar's other views.
 */
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 仓库界面。物品按四列网格排列；从仓库建筑打开，关闭时恢复底栏和顶栏
/// </summary>
public class InventoryUI : UIView, IPointerClickHandler
{
    /// <summary>
    /// Margins and gaps of the item grid, set in the inspector.
    /// </summary>
    public float PaddingLeft;
    public float PaddingTop;
    public float SpacingX;
    public float SpacingY;

    private UIAnimBase uiAnimBase;

    protected override UILogic GetUILogic()
    {
        return new InventoryUI_UILogic();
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
        return false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("InventoryUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI").ShowOtherView();
    }
}
