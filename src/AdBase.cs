/*
 * Base class for rewarded-ad providers. A subclass's Init makes it the static Instance, and
 * ShowRewardedAdVideo stores the callback and reason. When a subclass calls ReWardTakeEffect, the
 * callback runs two frames later, the SDK manager is told the reason, the callback is cleared and
 * the game is saved.
 */
using Framework;
using UnityEngine;

public class AdBase : MonoBehaviour
{
    public static AdBase Instance;
    protected System.Action finishAct_Reward;
    public bool isRewardOver = false;

    [HideInInspector]
    public string reason;

    public virtual void Init()
    {
        Instance = this;
    }

    public virtual void ShowRewardedAdVideo(System.Action fAct,string reason)
    {
        finishAct_Reward = fAct;
        this.reason = reason;
        isRewardOver = false;
    }

    public virtual void RequestRewardBasedVideo()
    {
        
    }

    protected virtual void ReWardTakeEffect()
    {
        StartCoroutine(ReWardTakeEffectCo());
    }
    
    private System.Collections.IEnumerator ReWardTakeEffectCo()
    {
        yield return null;
        yield return null;

        finishAct_Reward?.Invoke();
        
        SingletonDontDestroy<SDKManager>.Instance.RabbitCompleteAd(reason);
        
        finishAct_Reward = null;

        GameSave.SaveGame();
    }
}
