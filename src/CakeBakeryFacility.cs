/*
 * Cake bakery building on the shared production base. Starting production opens the oven through
 * an animator trigger, lays out pooled material items on the shelves and plays a working sound at
 * the production efficiency. Those items stay tracked in itemList until ClearTempMaterials
 * recycles them. As in the other bakery, two pooled audio sources are taken on placement,
 * re-prioritised on camera changes and returned in OnRecycle, and a level-board canvas keeps its
 * sorting offset from the sprites.
 */
using System.Collections.Generic;
using Framework;
using Framework.Core;
using UnityEngine;
using UnityEngine.UI;

public class CakeBakeryFacility : UsualProductionalFacility
{
    private Text levelText;

    private Canvas _canvas;
    /// <summary>
    /// Hashed once so SetTrigger avoids a string lookup each time production starts.
    /// </summary>
    private static readonly int IsOpen = Animator.StringToHash("isOpen");

    private AudioBase _audioBase;
    private AudioBase outputAudio; //输出音效
    
    protected override void Awake()
    {
        base.Awake();
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }
    
    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        int offsetOrder = _canvas.sortingOrder - firstPreOrder;
        _canvas.sortingOrder = order + offsetOrder;
    }
    
    
    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);
        // Trigger is set after the base start so the open animation follows the production state
        // set there.
        animator.SetTrigger(IsOpen);
        CreatTempMaterials();
        PlayWorkingSound(produceEfficient);
    }

    private List<CarriedItem> itemList = new List<CarriedItem>();
    
    /// <summary>
    /// For each material i, MateritalsQuantity[i] items go to shelf i at its j-th out slot;
    /// quantities {2, 1} place three items: slots 0 and 1 of shelf 0 and slot 0 of shelf 1.
    /// </summary>
    public void CreatTempMaterials()
    {
        int[] materialsQuantity = ProductData.MateritalsQuantity;
        // Clearing first means only the current batch is tracked; references from an earlier batch
        // are dropped, not recycled.
        itemList.Clear();
        for(int i = 0; i < materialsQuantity.Length; i++)
        {
            for(int j = 0; j < materialsQuantity[i]; j++)
            {
                // The as cast gives null if the factory returns an item that is not a CarriedItem;
                // materialsShelf needs an entry for every material index.
                CarriedItem item = Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(ProductData.Materials[i]) as CarriedItem;
                Vector3 localPos = materialsShelf[i].GetOutItemPos(j);
                item.transform.SetParent(materialsShelf[i].transform);
                item.transform.localPosition = localPos;
                // Local scale and rotation are reset so each item takes the shelf's own scale and
                // orientation, whatever it had when pooled.
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                itemList.Add(item);
            }
        }
    }
    
    /// <summary>
    /// Recycles every item of the current batch; the list itself is emptied by the next
    /// CreatTempMaterials call.
    /// </summary>
    public void ClearTempMaterials()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Recycle();
        }
    }

    public override void StopProduction()
    {

    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int index = 0;
        foreach(var matsRemain in matsRemains)
        {
            // The n-th enumerated entry goes to materialsShelf[n], so there must be no more
            // entries than shelves.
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
        // Layer 0 must be playing a clip; only this work clip reports progress, any other returns
        // 0.
        if(animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "CakeBakey_Work")
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        return 0F;
    }

    public override void ClearAllMatAndProduct()
    {
        
    }

    /// <summary>
    /// buildingStage is not used; only the level number is shown.
    /// </summary>
    public override void OnFacilityUpgrade(int buildingStage,int level)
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
        // Efficiency is passed as playback speed, so an efficiency of 0.5 plays the working sound
        // at half speed.
        _audioBase.SetPlaySpeed(efficient);
        _audioBase.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("蛋糕坊工作", true));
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
