/*
 * Drives the mill's shelves, level label, flour effect and three pooled sounds on top of the
 * shared productional facility. Material and product counts go to shelf slots, and progress is
 * read from the mill's work animation. The players are fetched in OnPlaceToMap, which must run
 * before production, output or pause calls, and are returned on recycle. StartFlourPar spawns a
 * flour effect anchored at flourParPt.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class MillFacility : UsualProductionalFacility
{
    /// <summary>
    /// Anchor for the flour effect, assigned in the inspector. StartFlourPar parents the effect to
    /// it, so it must be set before that call.
    /// </summary>
    public Transform flourParPt;
    private Text levelText;
    private Canvas _canvas;
    private AudioBase workingAudio;
    /// <summary>
    /// Looping idle player started on placement; nothing in this class stops it.
    /// </summary>
    private AudioBase idleAudio;
    private AudioBase outputAudio;
    protected override void Awake()
    {
        base.Awake();
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        // The canvas keeps its gap above the first order. Example: canvas 10, firstPreOrder 8 and
        // order 30 give a new order of 32.
        var interval = _canvas.sortingOrder - firstPreOrder;
	    _canvas.sortingOrder = order + interval;
    }

    public override void StopProduction()
    {
    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int index = 0;
        // Fills one shelf slot per entry in enumeration order, so materialsShelf must hold at
        // least as many slots as matsRemains has entries.
        foreach (KeyValuePair<string, int> pair in matsRemains)
        {
            materialsShelf[index].UpdateProduct(pair.Key, pair.Value);
            index++;
        }
    }

    protected override void OnProductUpdate(string productCode, int amount)
    {
        productShelf.UpdateProduct(productCode, amount);
    }

    public override float GetFacilityProduceProgress()
    {
        // A clip must be playing on layer 0, since index 0 is read. During the work clip the
        // integer part of normalizedTime counts finished loops.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "Mill_Work")
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        } 
        return 0;
    }

    public override void ClearAllMatAndProduct()
    {
    }

    public override void OnFacilityUpgrade(int buildingStage, int level)
    {
        // Shows the label, which recycling hid, and writes only the level number.
        levelText.gameObject.SetActive_Check(true);
        levelText.text = level.ToString();
    }

    public override void OnFacilityChangeFormula(string productCode)
    {
    }

    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);

        // Runs after base production start, then the work sound plays at a speed tied to the
        // efficiency.
        MaterialsFlyToSupplier();
        PlayWorkingSound(produceEfficient);
    }

    public override Vector3 GetProductPlacePoint()
    {
        return RabbitCollectPoint.transform.position;
    }

    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return RabbitDropPoint.transform.position;
    }

    public override Vector3 GetProductShelfPoint()
    {
        return productShelf.CenterPt.transform.position;
    }

    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        // Item codes are not used; every material heaps at the first shelf's centre.
        return materialsShelf[0].CenterPt.transform.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation()
    {
        // Pauses the animator and only the work sound; the idle loop keeps playing.
        animator.speed = 0;
        PauseAllProduceAudio();
    }
    public override void ResumeAllAnimation()
    {
        animator.speed = 1;
        ResumeAllProduceAudio();
    }

    public void StartFlourPar()
    {
        // The effect is parented and given a zero local position and rotation, so it sits exactly
        // on flourParPt and moves with it. Each call spawns a new effect, and this class does not
        // recycle it.
        VfxBase vfx = Singleton<VFXManager>.Instance.ShowVFX("FlourVFX");
        vfx.transform.SetParent(flourParPt);
        vfx.transform.localPosition = Vector3.zero;
        vfx.transform.localRotation = Quaternion.identity;
        vfx.PlayVfx();
    }

    protected override void OnRecycle()
    {
        base.OnRecycle();
        levelText.gameObject.SetActive(false);
        TryRecycleAudio();
    }
    public override void ProductFlytoShelf()
    {
        base.ProductFlytoShelf();
        outputAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("物品产出", true));
    }
    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();
        // One priority derived from this building is shared by all three players and recomputed by
        // ResetSoundPriority.
        float priority = Usual.CalculateBuildingAudioPriority(this);
        workingAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        workingAudio.SetLoop(false);
        workingAudio.SetPriority(priority);
        idleAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        idleAudio.SetLoop(true);
        idleAudio.SetPriority(priority);
        idleAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("磨坊待机", true));
        outputAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        outputAudio.SetLoop(false);
        outputAudio.SetPriority(priority);
    }
    protected override void ResetSoundPriority()
    {
        base.ResetSoundPriority();
        float priority = Usual.CalculateBuildingAudioPriority(this);
        workingAudio.SetPriority(priority);
        idleAudio.SetPriority(priority);
        outputAudio.SetPriority(priority);
    }
    private void PlayWorkingSound(float efficient)
    {
        // Speed is set before Play so the new clip starts at the efficiency-based speed.
        workingAudio.SetPlaySpeed(efficient);
        workingAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("磨坊工作", true));
    }
    private void TryRecycleAudio()
    {
        // Skips players that were never fetched, and nulls returned ones so a repeated recycle
        // does not return them twice.
        if (workingAudio)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(workingAudio);
            workingAudio = null;
        }
        if (idleAudio)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(idleAudio);
            idleAudio = null;
        }
        if (outputAudio)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(outputAudio);
            outputAudio = null;
        }
    }
    private void PauseAllProduceAudio()
    {
        workingAudio.Pause();
    }
    private void ResumeAllProduceAudio()
    {
        workingAudio.Resume();
    }
}
