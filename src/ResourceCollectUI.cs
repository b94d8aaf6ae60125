/*
 * Animates collected coins or diamonds. ShowResourceCollect picks CoinSprite when resourceType is
 * 1 and DiamondSprite for any other value, including values other than 2. It then passes both
 * screen points and that sprite to ResourceCollectUI_UILogic, which runs the animation.
 */
using Framework;
using UnityEngine;

/// <summary>
/// 领取的金币或钻石从领取处飞到顶栏
/// </summary>
public class ResourceCollectUI : UIView
{
    /// <summary>
    /// 每次飞出的图标数量
    /// </summary>
    public int ResourceAmount;
    public float BurstRadius;
    public float ResourceBaseMoveDuration;

    public Sprite CoinSprite;
    public Sprite DiamondSprite;

    protected override UILogic GetUILogic()
    {
        return new ResourceCollectUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return false;
    }

    /// <summary>
    /// resourceType：1 金币，2 钻石
    /// </summary>
    public void ShowResourceCollect(Vector3 startScreenPoint, Vector3 endScreenPoint, int resourceType)
    {
        ((ResourceCollectUI_UILogic) UILogic).ShowResourceCollect(startScreenPoint, endScreenPoint, resourceType == 1 ? CoinSprite : DiamondSprite);
    }
}
