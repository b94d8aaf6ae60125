/*
 * Supplies ThinkingAnalytics with dynamic super properties: each time the SDK calls
 * GetDynamicSuperProperties, it builds a fresh dictionary from the framework's player and rabbit
 * models, holding coin, crystal, rabbit count, three formula levels and total play time.
 */
using Framework;
using Framework.Core;
using System.Collections.Generic;
using ThinkingAnalytics;

/// <summary>
/// 兔子动态属性
/// </summary>
public class ShuShuDynamicProp : IDynamicSuperProperties
{

    private const string Rabbit_coin = "Rabbit_coin";
    private const string Rabbit_diamond = "Rabbit_diamond";
    private const string Rabbit_rabbitNum = "Rabbit_rabbitNum";
    private const string Rabbit_bread_level = "Rabbit_bread_level"; 
    private const string Rabbit_biscuit_level = "Rabbit_biscuit_level";
    private const string Rabbit_cake_level = "Rabbit_cake_level";
    private const string total_play_time = "total_play_time";

    public Dictionary<string, object> GetDynamicSuperProperties()
    {
        // Both models are fetched anew on each call, so the values are current when it runs.
        var player = CALRENOFrame.Instance.Model.GetModel<PlayerModel>(Framework.Core.ModelFlag.Player);
        var rabbitModel= CALRENOFrame.Instance.Model.GetModel<Model.RabbitModel>(Framework.Core.ModelFlag.Rabbit);
        // Capacity 7 equals the entry count; Coin alone is turned into a string, and the rest keep
        // their own types.
        return new Dictionary<string, object>(7)
        {
             {Rabbit_coin,player.Coin.ToString() },
             {Rabbit_diamond,player.Crystal },
             {Rabbit_rabbitNum,rabbitModel.GetRabbitAmount()},
             {Rabbit_bread_level,player.GetFormulaLevel(ProductType.Bread) },
             {Rabbit_biscuit_level,player.GetFormulaLevel(ProductType.Cookie) },
             {Rabbit_cake_level,player.GetFormulaLevel(ProductType.Cake) },
             {total_play_time,Singleton<GameTime>.Instance.GetTotalPlayTime()}
        };
    }
}
