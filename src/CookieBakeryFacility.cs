/*
 * Drives the cookie bakery's shelves, level label and sounds on top of the shared productional
 * facility. It uses two pooled audio players, one for work and one for output, both fetched in
 * OnPlaceToMap. Production start sends the materials out and plays the work sound. Progress comes
 * from the bakery's work animation. Recycling hides the label and returns both players to the
 * audio factory.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class CookieBakeryFacility : UsualProductionalFacility
{
    private Text levelText;
    private Canvas _canvas;
    /// <summary>
    /// Work sound player, non-looping. It is the only player that pause and resume act on.
    /// </summary>
    private AudioBase _audioBase;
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
        // Shifts the canvas by the same offset it had from the old first order. Example: canvas 7,
        // firstPreOrder 5 and order 20 give a new order of 22.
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
    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int index = 0;
        // One shelf slot per entry, in enumeration order, so materialsShelf must be at least as
        // long as matsRemains.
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
        // Needs a clip playing on layer 0, because index 0 of its clip array is read.
        // normalizedTime is returned only during the work clip, and it grows past 1 as the clip
        // loops.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "CookieBakery_Work")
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
        // Only the level number is written; buildingStage plays no part.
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
        // The item code is not used, so every material heaps at the first shelf's centre.
        return materialsShelf[0].CenterPt.transform.position;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation()
    {
        // Freezing the animator also stops the progress reading from advancing while paused.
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
        // Hidden so a pooled bakery shows no stale level until the next upgrade call.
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
        float priority = Usual.CalculateBuildingAudioPriority(this);
        // Both players share a priority derived from this building, recomputed on
        // ResetSoundPriority. No idle loop is started here.
        _audioBase = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        _audioBase.SetLoop(false);
        _audioBase.SetPriority(priority);
        outputAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        outputAudio.SetLoop(false);
        outputAudio.SetPriority(priority);
    }
    protected override void ResetSoundPriority()
    {
        base.ResetSoundPriority();
        float priority = Usual.CalculateBuildingAudioPriority(this);
        _audioBase.SetPriority(priority);
        outputAudio.SetPriority(priority);
    }
    private void PlayWorkingSound(float efficient)
    {
        // Speed follows the efficiency given to StartProduction, and is set before Play so the new
        // clip starts at that speed.
        _audioBase.SetPlaySpeed(efficient);
        _audioBase.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("饼干坊工作", true));
    }
    private void TryRecycleAudio()
    {
        // Skips players never fetched or already returned. Nulling them keeps repeated recycling
        // from returning one player twice.
        if (_audioBase)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(_audioBase);
            _audioBase = null;
        }
        if (outputAudio)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(outputAudio);
            outputAudio = null;
        }
    }
    private void PauseAllProduceAudio()
    {
        _audioBase.Pause();
    }
    private void ResumeAllProduceAudio()
    {
        _audioBase.Resume();
    }
}
