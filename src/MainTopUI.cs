/*
 * Top bar view. It forwards coin, crystal, level, rabbit, facility point and formula counts to its
 * UILogic, and it switches every OtherViews object on or off together, with Show always turning
 * them on. Panels such as InventoryUI and FormulaUpgradeUI call ShowOtherView when they close.
 */
using System.Numerics;
using Framework;
using UnityEngine;

/// <summary>
/// 主界面顶栏。打开建造、配方升级、仓库等面板时只留下金币和钻石，其余部分（OtherViews）隐藏
/// </summary>
public class MainTopUI : UIView
{
    /// <summary>
    /// 获得金币、钻石时飘字的位置
    /// </summary>
    public Transform CoinHintPoint;
    public Transform CrystalHintPoint;

    /// <summary>
    /// 收集金币、钻石时飞向的位置
    /// </summary>
    public Transform coinPt;
    public Transform diaPt;

    /// <summary>
    /// Every element must be assigned, because the loops below call SetActive on each one.
    /// </summary>
    public GameObject[] OtherViews;

    protected override UILogic GetUILogic()
    {
        return new MainTopUI_UILogic();
    }

    public override bool IsAutoAdjustSafeArea()
    {
        return true;
    }

    /// <summary>
    /// 每次显示都是完整的顶栏
    /// </summary>
    public override void Show()
    {
        base.Show();
        ShowOtherView();
    }

    public void ShowOtherView()
    {
        for (int i = 0; i < OtherViews.Length; i++)
        {
            OtherViews[i].SetActive(true);
        }
    }

    public void HideOtherView()
    {
        for (int i = 0; i < OtherViews.Length; i++)
        {
            OtherViews[i].SetActive(false);
        }
    }

    /// <summary>
    /// Coins arrive as BigInteger, while crystals, level and the counts below are plain ints.
    /// </summary>
    public void UpdateCoin(BigInteger coin)
    {
        ((MainTopUI_UILogic) UILogic).UpdateCoin(coin);
    }

    public void UpdateCrystal(int crystal)
    {
        ((MainTopUI_UILogic) UILogic).UpdateCrystal(crystal);
    }

    public void UpdateLevel(int level)
    {
        ((MainTopUI_UILogic) UILogic).UpdateLevel(level);
    }

    public void UpdateRabbitAmount(int amount)
    {
        ((MainTopUI_UILogic) UILogic).UpdateRabbitAmount(amount);
    }

    public void UpdateFacilityPoint(int facilityPoint)
    {
        ((MainTopUI_UILogic) UILogic).UpdateFacitlityPoint(facilityPoint);
    }

    public void UpdateFormulaAmount(int amount)
    {
        ((MainTopUI_UILogic) UILogic).UpdateFormulaAmount(amount);
    }
}
