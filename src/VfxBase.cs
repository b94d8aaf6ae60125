/*
 * Pooled effect base. PlayVfx marks the effect used and running, then calls the subclass start
 * hook, and Recycle hands it back to VFXManager once.
 */
using UnityEngine;
using Framework;

public abstract class VfxBase : MonoBehaviour
{
    /// <summary>
    /// 是否正在使用
    /// </summary>
    public bool isUsed = false;

    /// <summary>
    /// 是否正在播放
    /// </summary>
    protected bool isRunning = false;

    public string VfxName;

    protected abstract void OnPlayVfx();

    protected abstract void OnRecycle();

    public void PlayVfx()
    {
        isUsed = true;
        isRunning = true;
        OnPlayVfx();
    }

    public void Recycle()
    {
        // This guard makes any Recycle call after the first do nothing until the next PlayVfx.
        if (!isUsed)
            return;

        isUsed = false;
        OnRecycle();
        Singleton<VFXManager>.Instance.RecycleVfx(this);
    }

    public abstract void PauseVfx();

    public abstract void ResumeVfx();
}
