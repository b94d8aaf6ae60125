/*
 * Tracks game analytics through the ThinkingAnalytics SDK, split into three partial parts: event
 * id constants, property key constants and the methods that use them. InitSDK starts the SDK,
 * registers ShuShuDynamicProp for per-event properties and writes once-only user properties; it is
 * the method that starts the SDK, and the rest rely on it having run. Each Rabbit* method builds a
 * property dictionary, or passes null, and hands it to SendEvent, which tracks it and flushes only
 * on request. The Set* methods overwrite user properties through UserSet, while AddTotalAdAmount
 * increments one through UserAdd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ThinkingAnalytics;
using Framework;
using Framework.Debugger;
using Data;

/// <summary>
/// 事件id
/// </summary>
public partial class ShushuSDKManager
{
    //用户登录
    public const string Rabbit_login = "Rabbit_login";
    //用户登出
    public const string Rabbit_logout = "Rabbit_logout";
    //单轮游戏游戏时长
    public const string Rabbit_single_playtime = "Rabbit_single_playtime";
    //广告观看
    public const string Rabbit_showAD = "Rabbit_showAD";
    /// <summary>
    /// Event ids for a finished ad and an ad click; like the show event, both carry the ad reason
    /// under the reason key.
    /// </summary>
    public const string Rabbit_completeAD = "Rabbit_completeAD";
    public const string Rabbit_clickAD = "Rabbit_clickAD";
    //设施界面开启
    public const string Rabbit_facility_UI_open = "Rabbit_facility_UI_open";
    //设施界面关闭
    public const string Rabbit_facility_UI_close = "Rabbit_facility_UI_close";
    //设施升级
    public const string Rabbit_facility_level_up = "Rabbit_facility_level_up";
    //食物界面开启
    public const string Rabbit_formula_UI_open = "Rabbit_formula_UI_open";
    //食物界面关闭
    public const string Rabbit_formula_UI_close = "Rabbit_formula_UI_close";
    //食物升级
    public const string Rabbit_formula_level_up = "Rabbit_formula_level_up";
    //进入布局模式
    public const string Rabbit_layout_mode_open = "Rabbit_layout_mode_open";
    //退出布局模式
    public const string Rabbit_layout_mode_close = "Rabbit_layout_mode_close";
    //选择开始
    public const string Rabbit_layout_select_up = "Rabbit_layout_select_up";
    //选择结束
    public const string Rabbit_layout_select_down = "Rabbit_layout_select_down";
    //选择取消
    public const string Rabbit_layout_select_cancel = "Rabbit_layout_select_cancel";
    //恢复原状
    public const string Rabbit_layout_select_recovery = "Rabbit_layout_select_recovery";
    //布局列表开启
    public const string Rabbit_layout_list_open = "Rabbit_layout_list_open";
    //布局列表关闭
    public const string Rabbit_layout_list_close = "Rabbit_layout_list_close";
    //布局列表选择
    public const string Rabbit_layout_list_select = "Rabbit_layout_list_select";
    //建筑购买界面开启
    public const string Rabbit_build_list_open = "Rabbit_build_list_open";
    //建筑界面关闭
    public const string Rabbit_build_list_close = "Rabbit_build_list_close";
    //建筑购买切换类型
    public const string Rabbit_build_list_change = "Rabbit_build_list_change";
    //建筑物购买选择
    public const string Rabbit_build_list_select = "Rabbit_build_list_select";
    //建筑购买确认
    public const string Rabbit_build_confirm = "Rabbit_build_confirm";
    //建筑购买取消
    public const string Rabbit_build_cancel = "Rabbit_build_cancel";
    //加速建造
    public const string Rabbit_build_accelerate = "Rabbit_build_accelerate";
    //仓库界面开启
    public const string Rabbit_farm_UI_open = "Rabbit_farm_UI_open";
    //仓库界面关闭
    public const string Rabbit_farm_UI_close = "Rabbit_farm_UI_close";
    //设施最小化界面开启
    public const string Rabbit_farm_facility_tips_open = "Rabbit_farm_facility_tips_open";
    //升级设施最小化界面关闭
    public const string Rabbit_farm_facility_tips_close = "Rabbit_farm_facility_tips_close";
    //升级设施
    public const string Rabbit_farm_facility_tips_level = "Rabbit_farm_facility_tips_level";
    //升级建造
    public const string Rabbit_farm_facility_tips_build = "Rabbit_farm_facility_tips_build";
    //道具介绍界面开启
    public const string Rabbit_farm_product_tips_open = "Rabbit_farm_product_tips_open";
    //道具介绍接作界面关闭
    public const string Rabbit_farm_product_tips_close = "Rabbit_farm_product_tips_close";
    //升级食物
    public const string Rabbit_farm_product_tips_formula = "Rabbit_farm_product_tips_formula";
    //其他物资界面开启
    public const string Rabbit_other_warehouse_UI_open = "Rabbit_other_warehouse_UI_open";
    //其他物资界面关闭
    public const string Rabbit_other_warehouse_UI_close = "Rabbit_other_warehouse_UI_close";
    //物资类型切换
    public const string Rabbit_other_warehouse_UI_change = "Rabbit_other_warehouse_UI_change";
    //新手引导步骤完成
    public const string Rabbit_guide_step = "Rabbit_guide_step";
    //任务面板开启
    public const string Rabbit_Mission_UI_open = "Rabbit_Mission_UI_open";
    //任务面板关闭
    public const string Rabbit_Mission_UI_close = "Rabbit_Mission_UI_close";
    //完成任务
    public const string Rabbit_Mission_done = "Rabbit_Mission_done";
}

/// <summary>
/// 属性名
/// </summary>
public partial class ShushuSDKManager
{
    /// <summary>
    /// Public property keys; amount holds the minutes sent with the single-play-time event.
    /// </summary>
    public const string amount = "amount";
    /// <summary>
    /// Holds the ad reason string; inside the ad methods a parameter of the same name hides it, so
    /// they refer to it as ShushuSDKManager.reason.
    /// </summary>
    public const string reason = "reason";
    /// <summary>
    /// Holds the raw building code in building events, beside its localized name.
    /// </summary>
    public const string stringID = "stringID";
    /// <summary>
    /// Holds the building name after localization of its NameKey, not the code.
    /// </summary>
    public const string name = "name";
    /// <summary>
    /// Holds BuildingLevel from the saved placement data.
    /// </summary>
    public const string level = "level";
    /// <summary>
    /// Holds ProductCode; only the three facility events send it, and the layout events leave it
    /// out.
    /// </summary>
    public const string product = "product";
    /// <summary>
    /// Holds the continuous-upgrade flag of a formula level-up.
    /// </summary>
    public const string fastbutton = "fastbutton";
    /// <summary>
    /// Holds the tab tag for both the build-list and other-warehouse tab switches.
    /// </summary>
    public const string list = "list";
    /// <summary>
    /// Together with isAD and time, sent only by the build-accelerate event.
    /// </summary>
    public const string diamond = "diamond";
    public const string isAD = "isAD";
    /// <summary>
    /// Holds remaining seconds, not minutes, in the accelerate event.
    /// </summary>
    public const string time = "time";
    /// <summary>
    /// Guide step number; RabbitGuideStep qualifies it because its parameter shares the name.
    /// </summary>
    public const string step = "step";
    /// <summary>
    /// Holds the mission index passed to RabbitMissionDown.
    /// </summary>
    public const string mission = "mission";

    /// <summary>
    /// User property set once at init; because UserSetOnce keeps an existing value, it records the
    /// first init's local time, not the latest.
    /// </summary>
    const string active_time = "active_time";
    //上一轮游戏开始时间
    const string last_game_start_time = "last_game_start_time";
    //总游戏时长
    const string total_play_time = "total_play_time";
    //仓库等级
    const string Rabbit_farmLevel = "Rabbit_farmLevel";
    //食物总生产效率
    const string Rabbit_facRate = "Rabbit_facRate";
    //物资多样性
    const string Rabbit_foodRate = "Rabbit_foodRate";
    //app版本号
    const string app_version = "app_version";

    /// <summary>
    /// Written once at init as a fixed literal.
    /// </summary>
    const string game_name = "game_name";
    //广告总观看量
    const string total_ad_amount = "total_ad_amount";

    /// <summary>
    /// Written once at init from the debugger's AppChannel, converted to a string.
    /// </summary>
    const string app_channel = "app_channel"; 
}

/// <summary>
/// 数通
/// </summary>
public partial class ShushuSDKManager
{
    /// <summary>
    /// Starts the SDK and attaches ShuShuDynamicProp before writing user properties;
    /// SDKManager.InitAllSDK calls it only while its isInitialized flag is false. UserSetOnce
    /// leaves app_version and app_channel at their first values, so a later version or channel does
    /// not replace them here.
    /// </summary>
    public void InitSDK()
    {
        //初始化数通
        ThinkingAnalyticsAPI.StartThinkingAnalytics();

        //设置动态公共属性
        ThinkingAnalyticsAPI.SetDynamicSuperProperties(new ShuShuDynamicProp());

        //首次设置
        ThinkingAnalyticsAPI.UserSetOnce(new Dictionary<string, object>()
        {
            {active_time,DateTime.Now },
            {app_version,SingletonDontDestroy<DebuggerManager>.Instance.Debugger.GameVersion },
            {game_name,"兔子烘焙坊" },
            {app_channel,SingletonDontDestroy<DebuggerManager>.Instance.Debugger.AppChannel.ToString() }
        });
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="eventid"></param>
    /// <param name="properties"></param>
    /// <param name="flushImmediatly"></param>
    public void SendEvent(string eventid, Dictionary<string, object> properties, bool flushImmediatly = false)
    {
        // Properties may be null, as the many no-property events below pass; each caller builds
        // its dictionary fresh for the one event.
        ThinkingAnalyticsAPI.Track(eventid, properties);
        // No method in this class passes true, so flushing of every event here is left to the
        // SDK's own timing.
        if (flushImmediatly)
        {
            // Flush pushes queued events out straight away instead of waiting.
            ThinkingAnalyticsAPI.Flush();
        }
    }

    /// <summary>
    /// 设置公共属性
    /// </summary>
    /// <param name="properties"></param>
    public void SetSuperProperties(Dictionary<string, object> properties)
    {
        // Static super properties set here attach to each later event.
        ThinkingAnalyticsAPI.SetSuperProperties(properties);
    }

    /// <summary>
    /// 设置个人属性
    /// </summary>
    /// <param name="properties"></param>
    public void UserSet(Dictionary<string, object> properties)
    {
        // UserSet overwrites the stored value, so the Set* methods below always report the latest
        // figure.
        ThinkingAnalyticsAPI.UserSet(properties);
    }

    /// <summary>
    /// 累加记录 userAdd只对数值型有效
    /// </summary>
    /// <param name="properties"></param>
    public void UserAdd(Dictionary<string, object> properties)
    {
        // Values must be numeric; each call adds to the stored total rather than replacing it.
        ThinkingAnalyticsAPI.UserAdd(properties);
    }

    /// <summary>
    /// 上一轮游戏开始时间
    /// </summary>
    public void LastTimeGameStartTime()
    {
        // Overwritten on each call with local DateTime.Now, unlike active_time, which keeps its
        // first value.
        UserSet(new Dictionary<string, object> { { last_game_start_time, DateTime.Now } });
    }

    /// <summary>
    /// 累计游戏时长
    /// </summary>
    /// <param name="minutes"></param>
    public void SetTotalPlayTime(float minutes)
    {
        // Minutes arrive as a float and are stored unrounded; the key matches the dynamic
        // total_play_time property sent with every event.
        UserSet(new Dictionary<string, object> { { total_play_time, minutes } });
    }

    /// <summary>
    /// 当前农场等级
    /// </summary>
    /// <param name="level"></param>
    public void SetRabbitFarmLevel(int level)
    {
        // The farm level overwrites the previous one; no range check happens here.
        UserSet(new Dictionary<string, object> { { Rabbit_farmLevel, level } });
    }

    /// <summary>
    /// 工厂生产率
    /// </summary>
    /// <param name="point"></param>
    public void SetRabbitFacRate(int point)
    {
        // The rate values are passed through unchanged; no scaling happens here.
        UserSet(new Dictionary<string, object> { { Rabbit_facRate, point } });
    }

    /// <summary>
    /// 仓库总体颗粒度
    /// </summary>
    /// <param name="point"></param>
    public void SetRabbitFoodRate(int point)
    {
        // Like the production rate, the food rate is forwarded as an int with no scaling.
        UserSet(new Dictionary<string, object> { { Rabbit_foodRate, point } });
    }

    /// <summary>
    /// 广告总观看量
    /// </summary>
    public void AddTotalAdAmount()
    {
        // Adds 1 per call; SDKManager.RabbitCompleteAd calls this after each completed ad, so
        // three completions raise total_ad_amount by 3.
        UserAdd(new Dictionary<string, object> { { total_ad_amount, 1 } });
    }

    /// <summary>
    /// 用户登录
    /// </summary>
    public void RabbitLogin()
    {
        // Carries no properties of its own, so null goes in place of a dictionary.
        SendEvent(Rabbit_login, null);
    }

    /// <summary>
    /// 用户登出
    /// </summary>
    public void RabbitLogout()
    {
        // Logout is tracked as a bare event, the same shape as login.
        SendEvent(Rabbit_logout, null);
    }

    /// <summary>
    /// 单轮游戏游戏时长
    /// </summary>
    /// <param name="minutes"></param>
    public void RabbitSinglePlayTime(int minutes)
    {
        // Whole minutes go under the amount key, e.g. 12 for a twelve-minute session.
        SendEvent(Rabbit_single_playtime, new Dictionary<string, object>() { { amount, minutes } });
    }

    /// <summary>
    /// 广告开始显示
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitShowAd(string reason)
    {
        // The qualified name is needed because the reason parameter hides the constant; an
        // unqualified reason would make both key and value the caller's string.
        SendEvent(Rabbit_showAD, new Dictionary<string, object> { { ShushuSDKManager.reason, reason } });
    }

    /// <summary>
    /// 广告看完
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitCompleteAd(string reason)
    {
        // Same reason-keyed shape as the show event; SDKManager also bumps total_ad_amount after
        // calling this.
        SendEvent(Rabbit_completeAD, new Dictionary<string, object> { { ShushuSDKManager.reason, reason } });
    }

    /// <summary>
    /// 点击广告
    /// </summary>
    /// <param name="reason"></param>
    public void RabbitClickAd(string reason)
    {
        // Click events are not counted toward total_ad_amount; only completions are.
        SendEvent(Rabbit_clickAD, new Dictionary<string, object> { { ShushuSDKManager.reason, reason } });
    }

    /// <summary>
    /// 设施界面开启
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityUIOpen(BuildingPlaceSaveData buildData)
    {
        // The building's config row is looked up by code only to get its NameKey for the name
        // property.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        // Four properties: raw code, localized name, saved level and product code, e.g. a level 3
        // building sends level 3.
        SendEvent(Rabbit_facility_UI_open, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
             { product,buildData.ProductCode },
        });
    }

    /// <summary>
    /// 设施界面关闭
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityUIClose(BuildingPlaceSaveData buildData)
    {
        // Same lookup and payload as the open event; only the event id differs.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_facility_UI_close, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
             { product,buildData.ProductCode },
        });
    }

    /// <summary>
    /// 设施升级
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitFacilityLevelUP(BuildingPlaceSaveData buildData)
    {
        // Level is read from buildData at call time, so calling after the upgrade is applied
        // reports the new level.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_facility_level_up, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
             { product,buildData.ProductCode },
        });
    }

    /// <summary>
    /// 食物界面开启
    /// </summary>
    public void RabbitFormulaUIOpen()
    {
        // Formula panel open and close carry no properties.
        SendEvent(Rabbit_formula_UI_open, null);
    }

    /// <summary>
    /// 食物界面关闭
    /// </summary>
    public void RabbitFormulaUIClose()
    {
        SendEvent(Rabbit_formula_UI_close, null);
    }

    /// <summary>
    /// 食物升级
    /// </summary>
    /// <param name="continuslyUpgrade"></param>
    public void RabbitFormulaLevelUp(bool continuslyUpgrade)
    {
        // The continuslyUpgrade flag is sent unchanged under fastbutton.
        SendEvent(Rabbit_formula_level_up, new Dictionary<string, object> { { fastbutton, continuslyUpgrade } });
    }

    /// <summary>
    /// 进入布局模式
    /// </summary>
    public void RabbitLayoutModeOpen()
    {
        // Mode open and close events carry no properties.
        SendEvent(Rabbit_layout_mode_open, null);
    }

    /// <summary>
    /// 退出布局模式
    /// </summary>
    public void RabbitLayoutModeClose()
    {
        SendEvent(Rabbit_layout_mode_close, null);
    }

    /// <summary>
    /// 选择开始
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectUp(BuildingPlaceSaveData buildData)
    {
        // Layout events send code, name and level but no product code, unlike the facility events.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_layout_select_up, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
        });
    }

    /// <summary>
    /// 选择结束
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectDown(BuildingPlaceSaveData buildData)
    {
        // Same payload as the select-up event under its own id.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_layout_select_down, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
        });
    }

    /// <summary>
    /// 选择取消
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectCancel(BuildingPlaceSaveData buildData)
    {
        // Cancel uses the same three keys.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_layout_select_cancel, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
        });
    }

    /// <summary>
    /// 恢复原状
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutSelectRecovery(BuildingPlaceSaveData buildData)
    {
        // Recovery reports the building as passed in; the level is whatever buildData holds when
        // called.
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        SendEvent(Rabbit_layout_select_recovery, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
        });
    }
    /// <summary>
    /// 布局列表开启
    /// </summary>
    public void RabbitLayoutListOpen()
    {
        // List open and close send no properties.
        SendEvent(Rabbit_layout_list_open, null);
    }

    /// <summary>
    /// 布局列表关闭
    /// </summary>
    public void RabbitLayoutListClose()
    {
        SendEvent(Rabbit_layout_list_close, null);
    }

    /// <summary>
    /// 布局列表选择
    /// </summary>
    /// <param name="buildData"></param>
    public void RabbitLayoutListSelect(BuildingPlaceSaveData buildData)
    {
        var data = DataManager.Instance.GetBuildingData(buildData.BuildingCode);
        // Same three-key payload as the layout selection events.
        SendEvent(Rabbit_layout_list_select, new Dictionary<string, object>()
        {
            {stringID,buildData.BuildingCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { level,buildData.BuildingLevel },
        });
    }

    /// <summary>
    /// 建筑物购买界面开启
    /// </summary>
    public void RabbitBuildListOpen()
    {
        // Build-list panel open and close carry no properties.
        SendEvent(Rabbit_build_list_open, null);
    }

    /// <summary>
    /// 建筑界面关闭
    /// </summary>
    public void RabbitBuildListClose()
    {
        SendEvent(Rabbit_build_list_close, null);
    }

    /// <summary>
    /// 建筑购买切换类型
    /// </summary>
    /// <param name="tag"></param>
    public void RabbitBuildListChange(string tag)
    {
        // Here list is not hidden by a parameter, so it is used unqualified.
        SendEvent(Rabbit_build_list_change, new Dictionary<string, object> { { list, tag } });
    }

    /// <summary>
    /// 建筑物购买选择
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildListSelect(string buildCode)
    {
        // Build-list events take a bare code instead of saved placement data, so they send only
        // the code and localized name, with no level.
        var data = DataManager.Instance.GetBuildingData(buildCode);
        SendEvent(Rabbit_build_list_select, new Dictionary<string, object>()
        {
            {stringID,buildCode},
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
        });
    }

    /// <summary>
    /// 建筑购买确认
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildConfirm(string buildCode)
    {
        // Same two-key payload as the list select event.
        var data = DataManager.Instance.GetBuildingData(buildCode);
        SendEvent(Rabbit_build_confirm, new Dictionary<string, object>()
        {
            {stringID,buildCode},
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
        });
    }

    /// <summary>
    /// 建筑购买取消
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildCancel(string buildCode)
    {
        // Cancel mirrors confirm with its own id.
        var data = DataManager.Instance.GetBuildingData(buildCode);
        SendEvent(Rabbit_build_cancel, new Dictionary<string, object>()
        {
            {stringID,buildCode},
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
        });
    }

    /// <summary>
    /// 加速建造
    /// </summary>
    /// <param name="buildCode"></param>
    public void RabbitBuildAccelerate(string buildCode, int secondsRemain, int diaNeed, bool isAd)
    {
        // Accelerate adds the cost details to the code and name.
        var data = DataManager.Instance.GetBuildingData(buildCode);
        // E.g. secondsRemain 90, diaNeed 5 and isAd false send time 90, diamond 5 and isAD false
        // alongside the code and name.
        SendEvent(Rabbit_build_accelerate, new Dictionary<string, object>()
        {
            {stringID,buildCode },
             { name,LocalizationManager.Instance.GetLocalization(data.NameKey) },
             { time,secondsRemain },
             {diamond,diaNeed },
             {isAD,isAd },
        });
    }


    /// <summary>
    /// 仓库界面开启
    /// </summary>
    public void RabbitFarmUIOpen()
    {
        // Warehouse, tip and mission panel events from here on send no properties.
        SendEvent(Rabbit_farm_UI_open, null);
    }

    /// <summary>
    /// 仓库界面关闭
    /// </summary>
    public void RabbitFarmUIClose()
    {
        SendEvent(Rabbit_farm_UI_close, null);
    }

    /// <summary>
    /// 设施最小化界面开启
    /// </summary>
    public void RabbitFarmFacilityTipsOpen()
    {
        SendEvent(Rabbit_farm_facility_tips_open, null);
    }

    /// <summary>
    /// 升级设施最小化界面关闭
    /// </summary>
    public void RabbitFarmFacilityTipsClose()
    {
        SendEvent(Rabbit_farm_facility_tips_close, null);
    }

    /// <summary>
    /// 升级设施
    /// </summary>
    public void RabbitFarmFacilityTipsLevel()
    {
        // The tips events carry no detail about which facility or product is shown.
        SendEvent(Rabbit_farm_facility_tips_level, null);
    }

    /// <summary>
    /// 升级建造
    /// </summary>
    public void RabbitFarmFacilityTipsBuild()
    {
        SendEvent(Rabbit_farm_facility_tips_build, null);
    }

    /// <summary>
    /// 道具介绍界面开启
    /// </summary>
    public void RabbitFarmProductTipsOpen()
    {
        SendEvent(Rabbit_farm_product_tips_open, null);
    }

    /// <summary>
    /// 道具介绍接作界面关闭
    /// </summary>
    public void RabbitFarmProductTipsClose()
    {
        SendEvent(Rabbit_farm_product_tips_close, null);
    }

    /// <summary>
    /// 升级食物
    /// </summary>
    public void RabbitFarmProductTipsFromula()
    {
        SendEvent(Rabbit_farm_product_tips_formula, null);
    }

    /// <summary>
    /// 其他物资界面开启
    /// </summary>
    public void RabbitOtherWareHouseUIOpen()
    {
        SendEvent(Rabbit_other_warehouse_UI_open, null);
    }

    /// <summary>
    /// 其他物资界面关闭
    /// </summary>
    public void RabbitOtherWareHouseUIClose()
    {
        SendEvent(Rabbit_other_warehouse_UI_close, null);
    }

    /// <summary>
    /// 物资类型切换
    /// </summary>
    /// <param name="tag"></param>
    public void RabbitOtherWareHouseUIChange(string tag)
    {
        // The tag goes under the same list key that the build-list tab event uses, so both tab
        // switches share one property.
        SendEvent(Rabbit_other_warehouse_UI_change, new Dictionary<string, object> { { ShushuSDKManager.list, tag } });
    }

    /// <summary>
    /// 新手引导步骤完成
    /// </summary>
    /// <param name="step"></param>
    public void RabbitGuideStep(int step)
    {
        // Qualified because the step parameter hides the constant.
        SendEvent(Rabbit_guide_step, new Dictionary<string, object> { { ShushuSDKManager.step, step } });
    }

    /// <summary>
    /// 任务面板开启
    /// </summary>
    public void RabbitMissionUIOpen()
    {
        SendEvent(Rabbit_Mission_UI_open, null);
    }

    /// <summary>
    /// 任务面板关闭
    /// </summary>
    public void RabbitMissionUIClose()
    {
        SendEvent(Rabbit_Mission_UI_close, null);
    }

    /// <summary>
    /// 完成任务
    /// </summary>
    /// <param name="misisonIndex"></param>
    public void RabbitMissionDown(int misisonIndex)
    {
        // The mission index goes under mission as an int.
        SendEvent(Rabbit_Mission_done, new Dictionary<string, object> { { mission, misisonIndex } });
    }

}
