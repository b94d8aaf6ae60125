using UnityEngine;

/// <summary>
/// Serializable so Unity can fill these tuning values from serialized data; field names act as keys
/// and renaming one drops its stored value.
/// </summary>
[System.Serializable]
public class SValue
{
    /// <summary>
    /// 生产库存的上限
    /// </summary>
    public int productStackLimit;

    /// <summary>
    /// 广告间隔时间
    /// </summary>
    public int adTimeInterval;
    /// <summary>
    /// 初始化自带公司等转出来的金币数量
    /// </summary>
    public int initCoin;

    /// <summary>
    /// 初始化能获得黑钻的数量
    /// </summary>
    public int initDiamond;

    /// <summary>
    /// 离线最大分钟数
    /// </summary>
    public int maxOfflineMin;

    /// <summary>
    /// 离线最小分钟数
    /// </summary>
    public int minOfflineMin;

    /// <summary>
    /// 离线收益比例
    /// </summary>
    public int[] offlineRewardRatio;

    /// <summary>
    /// 御用马车满载奖励比例
    /// </summary>
    public int[] fullTruckRewardRatio; 

    /// <summary>
    /// 广告获得cd时间
    /// </summary>
    public int AdCoolDown;

    /// <summary>
    /// 广告获取黑钻数量
    /// </summary>
    public int AdDiaGet;

    /// <summary>
    /// 广告可以获得的本轮生产量比例
    /// </summary>
    public int ADCoinRatio;


    /// <summary>
    /// 加速工厂 每秒花费的黑钻个数
    /// </summary>
    public int BoostSecPerDiamond;


    /// <summary>
    /// Serialized like the other tuning values.
    /// </summary>
    public int TruckOffline;
}
