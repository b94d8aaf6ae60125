/*
 * Well facility whose stock, progress, clearing, upgrade and formula hooks do nothing, and whose
 * progress always reads 0. What it adds is sound. Awake wires two ripple animations' callbacks to
 * droplet sounds. OnPlaceToMap takes three non-looping sound sources from AudioManager at a
 * priority computed for this building, ResetSoundPriority refreshes that priority, and OnRecycle
 * returns the sources. Rabbits collect at RabbitCollectPoint, the product shelf point is the
 * bucket, and the material and idle points are the well's own position.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 水井
/// </summary>
public class WaterSource : UsualProductionalFacility
{
    /// <summary>
    /// 水桶位置
    /// </summary>
    public Transform waterBucket;

    private AudioBase waterDroplet1Audio;
    private AudioBase waterDroplet2Audio;
    private AudioBase waterJLAudio;
    
    protected override void Awake()
    {
        base.Awake();
        // The ripple children are found by fixed paths under Source. Each one's AnimatorCallBack
        // callbackAct is set to the matching droplet sound method.
        Transform waterDroplet1 = base.transform.Find("Source/Ripple");
        waterDroplet1.GetComponent<AnimatorCallBack>().callBackAct = new UnityAction(OnWaterDroplet1Down);
        
        Transform waterDroplet2 = base.transform.Find("Source/Ripple2");
        waterDroplet2.GetComponent<AnimatorCallBack>().callBackAct = new UnityAction(OnWaterDroplet2Down);
    }
    
    public override void StopProduction()
    {
    }
    protected override void OnMaterialsUpdate(Dictionary<string,int> matsRemains)
    {
        
    }
    protected override void OnProductUpdate(string productCode,int amount)
    {
       
    }

    public override float GetFacilityProduceProgress()
    {
        return 0f;
    }

    public override void ClearAllMatAndProduct()
    {
       
    }
    public override void OnFacilityUpgrade(int buildingStage,int level)
    {
        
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
        // Products are shown at the bucket rather than at a product shelf.
        return waterBucket.transform.position;
    }
    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return transform.position;
    }
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return transform.position;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }
    public override void PauseAllAnimation()
    {
        
    }
    public override void ResumeAllAnimation()
    {

    }
    public override void ShowInfoWhenNormal()
    {
        //水井被点击不用显示属性面板
    }

    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();
        float priority = Usual.CalculateBuildingAudioPriority(this);
        // All three sources share the priority computed from this building and are set not to
        // loop, so each call plays a clip once.
        waterDroplet1Audio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        waterDroplet1Audio.SetLoop(false);
        waterDroplet1Audio.SetPriority(priority);
        waterDroplet2Audio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        waterDroplet2Audio.SetLoop(false);
        waterDroplet2Audio.SetPriority(priority);
        waterJLAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        waterJLAudio.SetLoop(false);
        waterJLAudio.SetPriority(priority);
    }

    /// <summary>
    /// The audio sources from OnPlaceToMap go back to the pool, as the wheat field's do.
    /// </summary>
    protected override void OnRecycle()
    {
        base.OnRecycle();
        Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(waterDroplet1Audio);
        Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(waterDroplet2Audio);
        Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(waterJLAudio);
    }

    protected override void ResetSoundPriority()
    {
        // Re-reads the building priority and pushes it to all three sources. The sources are
        // created in OnPlaceToMap, so this relies on that having run.
        base.ResetSoundPriority();
        float priority = Usual.CalculateBuildingAudioPriority(this);
        waterDroplet1Audio.SetPriority(priority);
        waterDroplet2Audio.SetPriority(priority);
        waterJLAudio.SetPriority(priority);
    }
    
    public void OnWaterDroplet1Down()
    {
        // The clip is loaded by name on each call and played on the source taken in OnPlaceToMap.
        // These play methods also depend on placement having happened.
        waterDroplet1Audio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("水井水滴1"));
    }
    public void OnWaterDroplet2Down()
    {
        waterDroplet2Audio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("水井水滴2"));
    }
    
    public void OnJLDropDown()
    {
        // Same pattern as the droplets, on the third source taken at placement.
        waterJLAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("水井惊鹿"));
    }
    
    
}
