/*
 * Drives the chicken coop's shelves, level label and sounds on top of the shared productional
 * facility. Material and product counts are copied onto shelf slots, progress is read from the
 * work animation, and the label canvas follows the building's sort order. Three pooled audio
 * players are fetched in OnPlaceToMap and returned in OnRecycle. OnPlaceToMap must run before
 * production, output or pause calls, because those use the players it fetches.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class ChickenCoopFacility : UsualProductionalFacility
{
    /// <summary>
    /// Level label under FacLevelBoard. It is hidden on recycle and only shown again by the next
    /// upgrade call.
    /// </summary>
    private Text levelText;
    private Canvas _canvas;
    /// <summary>
    /// Pooled players are set in OnPlaceToMap and given back in TryRecycleAudio, so they are null
    /// before placement and after recycling.
    /// </summary>
    private AudioBase workingAudio;
    private AudioBase idleAudio;
    private AudioBase outputAudio;
    protected override void Awake()
    {
        base.Awake();
        // Both lookups need FacLevelBoard/Canvas/Level in the prefab. Find returns null for a
        // missing child, and the GetComponent call on it throws.
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        // Keeps the canvas the same distance above the building's first order as before. Example:
        // canvas 12, firstPreOrder 10 and order 50 give interval 2 and a new canvas order of 52.
        var interval = _canvas.sortingOrder - firstPreOrder;
	    _canvas.sortingOrder = order + interval;
    }

    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);

        // Runs after the base call has started production, then the working sound starts at a
        // speed tied to the efficiency.
        MaterialsFlyToSupplier();
        PlayWorkingSound(produceEfficient);
    }

    public override void StopProduction()
    {
    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int index = 0;
        // Shelf slots are filled in the dictionary's enumeration order, one slot per entry.
        // materialsShelf needs at least as many slots as matsRemains has entries, and any extra
        // slots keep their old contents.
        foreach (KeyValuePair<string ,int > pair in matsRemains)
        {
            materialsShelf[index].UpdateProduct(pair.Key, pair.Value);
            index++;
        }
    }

    protected override void OnProductUpdate(string productCode,int amount)
    {
        productShelf.UpdateProduct(productCode, amount);
    }

    public override float GetFacilityProduceProgress()
    {
        // Layer 0's clip array is read at index 0, so a clip must be playing there. Outside the
        // work clip the result is 0. Inside it, normalizedTime's integer part counts finished
        // loops, so 1.25 means a quarter into the second pass.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "ChickenCoop_Work")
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
        levelText.gameObject.SetActive_Check(true);
        levelText.text = level.ToString();
    }
    
    public override void OnFacilityChangeFormula(string productCode)
    {
    }

    public override Vector3 GetProductPlacePoint()
    {
        // Rabbits pick up goods at RabbitCollectPoint and drop materials at RabbitDropPoint. Idle
        // rabbits wait at the building's own position.
        return RabbitCollectPoint.transform.position;
    }
    public override Vector3 GetProductShelfPoint()
    {
        return productShelf.CenterPt.transform.position;
    }
    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return RabbitDropPoint.transform.position;
    }
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        // Every item code maps to the centre of the first material shelf.
        return materialsShelf[0].CenterPt.transform.position;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation()
    {
        // Speed 0 freezes the animator and so the progress value. Only the working sound is
        // paused; the idle loop and output player are untouched.
        animator.speed = 0;
        PauseAllProduceAudio();
    }
    public override void ResumeAllAnimation()
    {
        animator.speed = 1;
        ResumeAllProduceAudio();
    }

    protected override void OnRecycle()
    {
        base.OnRecycle();
        // Hidden before pooling so a reused coop shows no level until OnFacilityUpgrade runs
        // again.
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
        // One priority, computed from this building, is shared by all three players and recomputed
        // in ResetSoundPriority.
        float priority = Usual.CalculateBuildingAudioPriority(this);
        workingAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        workingAudio.SetLoop(false);
        workingAudio.SetPriority(priority);
        idleAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        // The idle loop starts on placement and nothing in this class stops it, so it keeps
        // running under the working sound.
        idleAudio.SetLoop(true);
        idleAudio.SetPriority(priority);
        idleAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("鸡舍背景音", true));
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
        workingAudio.SetPlaySpeed(efficient);
        workingAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("鸡舍生产", true));
    }
    private void TryRecycleAudio()
    {
        // The truth test skips players that were never fetched, such as when recycling comes
        // before placement. Nulling each one stops a later OnRecycle from returning the same
        // player twice.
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
