/*
 * Bakery building on the shared production base. Starting production sends the materials to the
 * supplier and plays a working sound whose speed follows the production efficiency, and each
 * finished product plays a separate output sound. Two pooled audio sources are taken in
 * OnPlaceToMap, re-prioritised when the camera moves or zooms, and returned in OnRecycle, so the
 * sound methods need placement first. A level-board canvas keeps its sorting offset from the
 * sprites and shows the level after an upgrade.
 */
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

public class BreadBakeryFacility : UsualProductionalFacility
{
    private Text levelText;

    private Canvas _canvas;

    private AudioBase _audioBase;
    private AudioBase outputAudio; //输出音效
    
    protected override void Awake()
    {
        base.Awake();
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    /// <summary>
    /// Keeps the canvas at the same offset from the sprites: first sprite formerly 10, canvas 12
    /// and new order 40 put the canvas at 42.
    /// </summary>
    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        int offsetOrder = _canvas.sortingOrder - firstPreOrder;
        _canvas.sortingOrder = order + offsetOrder;
    }

    public override void StopProduction()
    {
    }

    /// <summary>
    /// The n-th enumerated entry goes to materialsShelf[n], so there must be no more entries than
    /// shelves.
    /// </summary>
    protected override void OnMaterialsUpdate(System.Collections.Generic.Dictionary<string, int> matsRemains)
    {
        int index = 0;
        foreach(var matsRemain in matsRemains)
        {
            materialsShelf[index].UpdateProduct(matsRemain.Key, matsRemain.Value);
            index++;
        }
    }

    protected override void OnProductUpdate(string productCode, int amount)
    {
        productShelf.UpdateProduct(productCode, amount);
    }

    public override float GetFacilityProduceProgress()
    {
        // Layer 0 must be playing a clip; progress is the work clip's normalized time and 0 for
        // any other clip, and for a looping state that time passes 1 after the first cycle.
        if(animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "BreadBakery_Work")
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        return 0F;
    }

    public override void ClearAllMatAndProduct()
    {
    }

    public override void OnFacilityChangeFormula(string productCode)
    {
        //Nothing To do
    }

    /// <summary>
    /// buildingStage is not used; only the level number is shown on the board.
    /// </summary>
    public override void OnFacilityUpgrade(int buildingStage,int level)
    {
        levelText.gameObject.SetActive_Check(true);
        levelText.text = level.ToString();
    }

    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);
        MaterialsFlyToSupplier();
        // Efficiency is passed as playback speed, so an efficiency of 1.5 plays the working sound
        // at 1.5 times speed.
        PlayWorkingSound(produceEfficient);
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

    /// <summary>
    /// itemCode is not used: every material heaps at the first shelf's centre.
    /// </summary>
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return materialsShelf[0].CenterPt.transform.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation()
    {
        // Animator speed 0 freezes the animation; only the working sound is paused, not the output
        // sound.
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
        levelText.gameObject.SetActive(false);
        // Returns both audio sources to the pool and clears the fields, so sound methods need a
        // new OnPlaceToMap afterwards.
        TryRecycleAudio();
    }

    public override void ProductFlytoShelf()
    {
        base.ProductFlytoShelf();
        outputAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("物品产出", true));
    }

    #region 音效相关
    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();
        // One priority, computed from this building, is shared by both sources and recomputed in
        // ResetSoundPriority.
        float priority = Usual.CalculateBuildingAudioPriority(this);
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
        _audioBase.SetPlaySpeed(efficient);
        _audioBase.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("面包坊工作", true));
    }

    private void TryRecycleAudio()
    {
        // Each field is checked and cleared, so a second call returns nothing twice to the pool.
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
    #endregion
}
