using UnityEngine;


/// <summary>
/// 游戏效果基类
/// </summary>
public abstract class GameEffectBase
{
    /// <summary>
    /// 当游戏增益被获得时会触发
    /// </summary>
    public abstract void OnEffectAdd();
    /// <summary>
    /// 当游戏效果被移除时会触发
    /// </summary>
    public abstract void OnEffectRemove();

    /// <summary>
    /// 取回游戏效果数据，不同的游戏效果，构建的数据不一样
    /// </summary>
    /// <param name="effectData">游戏效果数据</param>
    /// <param name="FloatData">游戏浮点类型数据输出参数</param>
    public virtual void TakeEffect(GameEffectData effectData, out float FloatData)
    {
        // Default for effects that produce no float value: 0.
        FloatData = 0;
    }
}
