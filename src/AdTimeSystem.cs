/*
 * Grants ad-watch rewards: the constructor creates an AdTimeModel and registers it with the
 * framework, and each grant resets the model's matching time record, then credits the player
 * through the PlayerSystem found under SystemFlag.Player. Its update, start and stop hooks are
 * empty.
 */
using System.Numerics;
using UnityEngine;
using Framework;
using Framework.Core;

public class AdTimeSystem : SystemBase
{

    private AdTimeModel _adTimeModel;


    public override SystemFlag SystemFlag => SystemFlag.AdTime;

    public AdTimeSystem()
    {
        _adTimeModel = new AdTimeModel();
        CALRENOFrame.Instance.Model.RegistModel(_adTimeModel);
    }

    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnStartSystem()
    {
    }

    protected override void OnStopSystem()
    {
    }

    /// <summary>
    /// 添加金币
    /// </summary>
    /// <param name="value"></param>
    public void AddCoinByWatchAd(BigInteger value)
    {
        // The reset comes first, so it stands even if the credit below throws.
        _adTimeModel.ResetCoinTimeRecord();
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(value, "看广告",true);
    }

    /// <summary>
    /// 添加钻石
    /// </summary>
    /// <param name="value"></param>
    public void AddDiaByWatchAd(int value)
    {
        _adTimeModel.ResetDiaTimeRecord();
        CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCrystal(value, "看广告");
    }
}
