using Data;
using Data.CofigData;
using Framework;
using Framework.Core;
using Framework.Debugger;
using UnityEngine;

/// <summary>
/// sdk中心 封装数通等sdk方法供其他类调用
/// </summary>
public class SDKManager : SingletonDontDestroy<SDKManager>
{
    /// <summary>
    /// Created only on the instance that survives the singleton check in Awake, so a duplicate
    /// SDKManager leaves this null and any forwarding call on it would throw.
    /// </summary>
    private ShushuSDKManager _shushuSDKManager;

    /// <summary>
    /// Created alongside the analytics wrapper in Awake; login and logout are forwarded to both.
    /// </summary>
    private ExtraSDK _extraSDK;

    public ShushuSDKManager ShushuSDKManager { get => _shushuSDKManager; }

    private bool isInitialized = false;
    public bool IsInitialized { get => isInitialized; }

    /// <summary>
    /// Relies on base.Awake running first so Instance already refers to the surviving object before
    /// the comparison below.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Only the surviving singleton builds the SDK wrappers, which avoids two analytics clients
        // existing when a second copy of this object loads with a scene.
        if (Instance == this)
        {
            _shushuSDKManager = new ShushuSDKManager();
            _extraSDK = new ExtraSDK();
        }
    }

    /// <summary>
    /// Idempotent: the first call starts the analytics SDK and later calls return at once, so it
    /// can be called from several entry points.
    /// </summary>
    public void InitAllSDK()
    {
        if (isInitialized)
        {
            return;
        }
        _shushuSDKManager.InitSDK();
        // Set after InitSDK returns, so an exception inside InitSDK leaves the flag false and a
        // later call retries.
        isInitialized = true;
    }

    /// <summary>
    /// Not guarded by isInitialized; repeated calls run the extra SDK setup again.
    /// </summary>
    public void InitExtraSDK()
    {
        _extraSDK.InitSDK();
    }

    /// <summary>
    /// 上一游戏轮次开始时间
    /// </summary>
    public void LastTimeGameStartTime()
    {
        _shushuSDKManager.LastTimeGameStartTime();
    }

    /// <summary>
    /// 累计游戏时长
    /// </summary>
    /// <param name="minutes"></param>
    public void SetTotalPlayTime(float minutes)
    {
        _shushuSDKManager.SetTotalPlayTime(minutes);
    }

    /// <summary>
    /// 当前农场等级
    /// </summary>
    /// <param name="level"></param>
    public void SetRabbitFarmLevel(int level)
    {
        _shushuSDKManager.SetRabbitFarmLevel(level);
    }

    /// <summary>
    /// 工厂生产率
    /// </summary>
    /// <param name="point"></param>
    public void SetRabbitFacRate(int point)
    {
        _shushuSDKManager.SetRabbitFacRate(point);
    }

    /// <summary>
    /// 仓库总体颗粒度
    /// </summary>
    /// <param name="point"></param>
    public void SetRabbitFoodRate(int point)
    {
        _shushuSDKManager.SetRabbitFoodRate(point);
    }

    /// <summary>
    /// 广告总观看量
    /// </summary>
    public void AddTotalAdAmount()
    {
        _shushuSDKManager.AddTotalAdAmount();
    }

    /// <summary>
    /// 用户登录
    /// </summary>
    public void RabbitLogin()
    {
        // Analytics is recorded before the extra SDK is told, so its login event is queued even if
        // the extra SDK call throws.
        _shushuSDKManager.RabbitLogin();
        _extraSDK.Login();
    }

    /// <summary>
    /// 用户登出（进入后台游戏并不是真的退出）
    /// </summary>
    public void RabbitLogout()
    {
        // Mirrors RabbitLogin order; per the summary this fires when the game goes to the
        // background, not only on a real exit.
        _shushuSDKManager.RabbitLogout();
        _extraSDK.Logout();
    }

    /// <summary>
    /// 单轮游戏游戏时长
    /// </summary>
    /// <param name="minutes"></param>
    public void RabbitSinglePlayTime(int minutes)
    {
        _shushuSDKManager.RabbitSinglePlayTime(minutes);
    }

    /// <summary>
    /// 广告开始显示
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitShowAd(string reason)
    {
        _shushuSDKManager.RabbitShowAd(reason);
    }

    /// <summary>
    /// 广告看完
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitCompleteAd(string reason)
    {
        // Completing an ad both tracks the event and adds one to the user's total_ad_amount, so
        // callers must not also call AddTotalAdAmount or the count doubles.
        _shushuSDKManager.RabbitCompleteAd(reason);
        // Goes through the public wrapper, which increments by exactly 1 each time.
        AddTotalAdAmount();
    }

    /// <summary>
    /// 点击广告
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitClickAd(string reason)
    {
        _shushuSDKManager.RabbitClickAd(reason);
    }

    /// <summary>
    /// 设施界面开启
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityUIOpen(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitFacilityUIOpen(buildData);
    }

    /// <summary>
    /// 设施界面关闭
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityUIClose(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitFacilityUIClose(buildData);
    }

    /// <summary>
    /// 设施升级
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityLevelUP(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitFacilityLevelUP(buildData);
    }

    /// <summary>
    /// 食物界面开启
    /// </summary>
    public void RabbitFormulaUIOpen()
    {
        _shushuSDKManager.RabbitFormulaUIOpen();
    }

    /// <summary>
    /// 食物界面关闭
    /// </summary>
    public void RabbitFormulaUIClose()
    {
        _shushuSDKManager.RabbitFormulaUIClose();
    }

    /// <summary>
    /// 食物升级
    /// </summary>
    /// <param name="continuslyUpgrade"></param>
    public void RabbitFormulaLevelUp(bool continuslyUpgrade)
    {
        _shushuSDKManager.RabbitFormulaLevelUp(continuslyUpgrade);
    }

    /// <summary>
    /// 进入布局模式
    /// </summary>
    public void RabbitLayoutModeOpen()
    {
        _shushuSDKManager.RabbitLayoutModeOpen();

    }

    /// <summary>
    /// 退出布局模式
    /// </summary>
    public void RabbitLayoutModeClose()
    {
        _shushuSDKManager.RabbitLayoutModeClose();
    }

    /// <summary>
    /// 选择开始
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectUp(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitLayoutSelectUp(buildData);
    }

    /// <summary>
    /// 选择结束
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectDown(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitLayoutSelectDown(buildData);
    }

    /// <summary>
    /// 选择取消
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectCancel(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitLayoutSelectCancel(buildData);
    }

    /// <summary>
    /// 恢复原状
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectRecovery(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitLayoutSelectRecovery(buildData);
    }

    /// <summary>
    /// 布局列表开启
    /// </summary>
    public void RabbitLayoutListOpen()
    {
        _shushuSDKManager.RabbitLayoutListOpen();
    }

    /// <summary>
    /// 布局列表关闭
    /// </summary>
    public void RabbitLayoutListClose()
    {
        _shushuSDKManager.RabbitLayoutListClose();
    }

    /// <summary>
    /// 布局列表选择
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutListSelect(Data.BuildingPlaceSaveData buildData)
    {
        _shushuSDKManager.RabbitLayoutListSelect(buildData);
    }

    /// <summary>
    /// 建筑购买界面开启
    /// </summary>
    public void RabbitBuildListOpen()
    {
        _shushuSDKManager.RabbitBuildListOpen();
    }

    /// <summary>
    /// 建筑界面关闭
    /// </summary>
    public void RabbitBuildListClose()
    {
        _shushuSDKManager.RabbitBuildListClose();
    }

    /// <summary>
    /// 建筑购买切换类型
    /// </summary>
    /// <param name="tag"></param>
    public void RabbitBuildListChange(string tag)
    {
        _shushuSDKManager.RabbitBuildListChange(tag);
    }

    /// <summary>
    /// 建筑物购买选择
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildListSelect(string buildCode)
    {
        _shushuSDKManager.RabbitBuildListSelect(buildCode);
    }

    /// <summary>
    /// 建筑购买确认
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildConfirm(string buildCode)
    {
        _shushuSDKManager.RabbitBuildConfirm(buildCode);
    }

    /// <summary>
    /// 建筑购买取消
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildCancel(string buildCode)
    {
        _shushuSDKManager.RabbitBuildCancel(buildCode);
    }

    /// <summary>
    /// 加速建造
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildAccelerate(string buildCode,int secondsRemain,int diaNeed,bool isAd)
    {
        // secondsRemain and diaNeed are sent as given; isAd tells whether the speed-up was paid by
        // an ad instead of diamonds.
        _shushuSDKManager.RabbitBuildAccelerate(buildCode, secondsRemain, diaNeed,  isAd);
    }

    /// <summary>
    /// 仓库界面开启
    /// </summary>
    public void RabbitFarmUIOpen()
    {
        _shushuSDKManager.RabbitFarmUIOpen();
    }

    /// <summary>
    /// 仓库界面关闭
    /// </summary>
    public void RabbitFarmUIClose()
    {
        _shushuSDKManager.RabbitFarmUIClose();
    }

    /// <summary>
    /// 设施最小化界面开启
    /// </summary>
    public void RabbitFarmFacilityTipsOpen()
    {
        _shushuSDKManager.RabbitFarmFacilityTipsOpen();
    }

    /// <summary>
    /// 升级设施最小化界面关闭
    /// </summary>
    public void RabbitFarmFacilityTipsClose()
    {
        _shushuSDKManager.RabbitFarmFacilityTipsClose();
    }

    /// <summary>
    /// 升级设施
    /// </summary>
    public void RabbitFarmFacilityTipsLevel()
    {
        _shushuSDKManager.RabbitFarmFacilityTipsLevel();
    }

    /// <summary>
    /// 升级建造
    /// </summary>
    public void RabbitFarmFacilityTipsBuild()
    {
        _shushuSDKManager.RabbitFarmFacilityTipsBuild();
    }

    /// <summary>
    /// 道具介绍界面开启
    /// </summary>
    public void RabbitFarmProductTipsOpen()
    {
        _shushuSDKManager.RabbitFarmProductTipsOpen();
    }

    /// <summary>
    /// 道具介绍接作界面关闭
    /// </summary>
    public void RabbitFarmProductTipsClose()
    {
        _shushuSDKManager.RabbitFarmProductTipsClose();
    }

    /// <summary>
    /// 升级食物
    /// </summary>
    public void RabbitFarmProductTipsFromula()
    {
        _shushuSDKManager.RabbitFarmProductTipsFromula();
    }

    /// <summary>
    /// 其他物资界面开启
    /// </summary>
    public void RabbitOtherWareHouseUIOpen()
    {
        _shushuSDKManager.RabbitOtherWareHouseUIOpen();
    }

    /// <summary>
    /// 其他物资界面关闭
    /// </summary>
    public void RabbitOtherWareHouseUIClose()
    {
        _shushuSDKManager.RabbitOtherWareHouseUIClose();
    }

    /// <summary>
    /// 物资类型切换
    /// </summary>
    /// <param name="tag"></param>
    public void RabbitOtherWareHouseUIChange(string tag)
    {
        _shushuSDKManager.RabbitOtherWareHouseUIChange(tag);
    }

    /// <summary>
    /// 新手引导步骤完成
    /// </summary>
    /// <param name="step"></param>
    public void RabbitGuideStep(int step)
    {
        _shushuSDKManager.RabbitGuideStep(step);
    }

    /// <summary>
    /// 任务面板开启
    /// </summary>
    public void RabbitMissionUIOpen()
    {
        _shushuSDKManager.RabbitMissionUIOpen();
    }

    /// <summary>
    /// 任务面板关闭
    /// </summary>
    public void RabbitMissionUIClose()
    {
        _shushuSDKManager.RabbitMissionUIClose();
    }

    /// <summary>
    /// 完成任务
    /// </summary>
    /// <param name="misisonIndex"></param>
    public void RabbitMissionDown(int misisonIndex)
    {
        _shushuSDKManager.RabbitMissionDown(misisonIndex);
    }


}
