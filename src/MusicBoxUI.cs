/*
 * Music box panel view. SwitchMusic passes the previous and current music names to its logic. A
 * legal click hides the panel and reshows the bottom bar.
 */
using Framework;
using UnityEngine.EventSystems;

/// <summary>
/// 音乐盒界面。从音乐盒建筑打开（底栏隐藏），关闭时恢复底栏
/// </summary>
public class MusicBoxUI : UIView, IPointerClickHandler
{
    protected override UILogic GetUILogic()
    {
        return new MusicBoxUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    public void SwitchMusic(string preMusicName, string currentMusicName)
    {
        ((MusicBoxUI_UILogic) UILogic).SwitchMusic(preMusicName, currentMusicName);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Illegal pointers are ignored, with no sound and no close.
        if (!Extension.IsPointerLegal(eventData.pointerId))
        {
            return;
        }
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        SingletonDontDestroy<UIManager>.Instance.HideView("MusicBoxUI");
        SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>("MainBottomUI", "Background");
    }
}
