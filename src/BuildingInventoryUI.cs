/*
 * Building inventory panel tied to the layout editor. Init caches the UIAnimBase found on the same
 * GameObject and Show plays it, so Init must run before Show. A legal click makes EditLayoutUI's
 * inventory and complete buttons visible again, then closes this panel.
 */
using Framework;
using UnityEngine.EventSystems;

public class BuildingInventoryUI : UIView, IPointerClickHandler
{
    public float ListTopPadding;
    public float ListBottomPadding;
    public float ListSpacingY;

    private UIAnimBase uiAnimBase;
    
    protected override UILogic GetUILogic()
    {
        return new BuildingInventoryUI_UILogic();
    }

    public override void Init()
    {
        base.Init();
        // If no UIAnimBase is attached, the field stays null and Show will throw when it calls
        // StartUIAnim.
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
        //打开编辑按钮
        EditLayoutUI editLayoutUI = SingletonDontDestroy<UIManager>.Instance.GetView<EditLayoutUI>("EditLayoutUI");
        editLayoutUI.ShowBuildingInventoryBtn();
        editLayoutUI.ShowCompleteBtn();
        
        SingletonDontDestroy<UIManager>.Instance.HideView("BuildingInventoryUI");
    }
}
