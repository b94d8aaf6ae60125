/*
 * Drives the milk facility's shelves, level label and three pooled sounds on top of the shared
 * productional facility. Unlike the other facilities, it switches between an idle loop and a work
 * sound. Starting production stops the idle loop, and StopProduction starts it again. The players
 * are fetched in OnPlaceToMap, which must come before any production, output or pause call, and
 * are returned on recycle.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class MilkFacility : UsualProductionalFacility
{
    private Text levelText;
    private Canvas _canvas;
    private AudioBase workingAudio;
    private AudioBase idleAudio;
    /// <summary>
    /// Output sound player, non-looping, played each time a product flies to the shelf.
    /// </summary>
    private AudioBase outputAudio;
    protected override void Awake()
    {
        base.Awake();
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        // Throws during Awake if the prefab lacks FacLevelBoard/Canvas/Level, because Find returns
        // null.
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        // Keeps the canvas's offset from the building's first order. Example: canvas 3,
        // firstPreOrder 1 and order 40 give interval 2 and a new order of 42.
        var interval = _canvas.sortingOrder - firstPreOrder;
	    _canvas.sortingOrder = order + interval;
    }

    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);

        MaterialsFlyToSupplier();
        PlayWorkingSound(produceEfficient);
    }

    public override void StopProduction()
    {
        // Brings back the idle loop that PlayWorkingSound stopped.
        PlayIdleSound();
    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int index = 0;
        // Slots follow dictionary enumeration order, one per entry. A dictionary longer than
        // materialsShelf runs past its end.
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
        // Reads index 0 of layer 0's clip array, so a clip must be playing there. The result is 0
        // outside the work clip, else normalizedTime, where 2.5 means halfway through the third
        // loop.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "MilkFactory_Work")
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
        // All item codes share the first material shelf's centre as their heap point.
        return materialsShelf[0].CenterPt.transform.position;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }
    public override void PauseAllAnimation()
    {
        // The animator freezes and only the work sound pauses. A stopped or playing idle loop is
        // left as it is.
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
        // A reused facility shows no level until OnFacilityUpgrade runs again.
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
        // All three players share one priority, computed from this building. ResetSoundPriority
        // recomputes it.
        float priority = Usual.CalculateBuildingAudioPriority(this);
        workingAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        workingAudio.SetLoop(false);
        workingAudio.SetPriority(priority);
        idleAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        idleAudio.SetLoop(true);
        idleAudio.SetPriority(priority);
        // The idle loop plays from placement until production starts.
        idleAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("牛圈待机", true));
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
        // The work clip is started before the idle loop is stopped, so the two never overlap once
        // production begins.
        workingAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("牛圈生产", true));
        // Idle stays silent until StopProduction calls PlayIdleSound.
        idleAudio.Stop();
    }
    private void PlayIdleSound()
    {
        idleAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("牛圈待机", true));
    }
    private void TryRecycleAudio()
    {
        // The truth checks skip players missing because placement never ran, and nulling after
        // return keeps a second recycle from returning them again.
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
