/*
 * A screen view backed by CreateBuildingUI_UILogic that plays its UIAnimBase animation when shown
 * and opts out of safe-area fitting. On a click it hides itself and brings back the bottom and top
 * main UI. Init must run before Show or the button helpers, since both the animation component and
 * the logic are set up there.
 */
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework
{
    public class CreateBuildingUI : UIView, IPointerClickHandler
    {
        private UIAnimBase uiAnimBase;

        protected override UILogic GetUILogic()
        {
            return new CreateBuildingUI_UILogic();
        }

        public override void Init()
        {
            base.Init();
            
            uiAnimBase = transform.GetComponent<UIAnimBase>();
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

        #region 图标事件相关

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks from pointers that Extension.IsPointerLegal rejects are ignored.
            if (!global::Extension.IsPointerLegal(eventData.pointerId)) return;
            
            SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
            UIManager.Instance.HideView("CreateBuildingUI");
            UIManager.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
            UIManager.Instance.GetView<MainTopUI>("MainTopUI").ShowOtherView();
        }

        #endregion

        public Button GetBuildBtn(string buildingCode)
        {
            // The cast holds because GetUILogic returns this logic type.
            return ((CreateBuildingUI_UILogic) UILogic).GetBuildingInfoButton(buildingCode);
        }

        public void SetBuildingType(BuildingType buildingType)
        {
            ((CreateBuildingUI_UILogic) UILogic).SetBuildingType(buildingType);
        }
    }
}
