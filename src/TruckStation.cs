/*
 * Truck station building that passes product additions and clearing to its TruckController. It
 * raises OnUpdateProductEvent with true after an add and false after a clear. Like other
 * facilities, it keeps a level board text and canvas sorting order, and it opens the truck detail
 * UI when tapped. One non-looping sound source is taken on OnPlaceToMap, played each time the
 * truck moves out, and returned to the factory on recycle.
 */
using System;
using UnityEngine;
using Framework;
using UnityEngine.UI;

public class TruckStation : BaseBuildingCtrl
{
    public Transform ProductPoint;
    public Transform LookAtPoint;
    public Transform IdlePoint;
    public Transform RoomPoint;
    public TruckController Truck;
    public Transform CoinHintPoint;

    /// <summary>
    /// Listeners receive true after products are added and false after the truck is cleared.
    /// </summary>
    public event Action<bool> OnUpdateProductEvent; 

    private Canvas _canvas ;
    
    protected override void Awake()
    {
        base.Awake();
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder,int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder,order);
        // Keeps the canvas's offset from the old base order, so canvas 12 with firstPreOrder 10
        // and order 30 becomes 32.
        int preIndex = _canvas.sortingOrder - firstPreOrder ;
        _canvas.sortingOrder = order + preIndex;
    }
    public override void ShowInfoWhenNormal()
    {
        SingletonDontDestroy<UIManager>.Instance.ShowView<TruckDetailUI>("TruckDetailUI","Normal");
    }

    private Text levelText;

    protected override void OnRecycle()
    {
        levelText.gameObject.SetActive(false);
        TryRecycleAudio();
    }

    public void TruckMoveOut()
    {
        Truck.TruckMoveOut();
        // The sound uses _audioBase, which is assigned only in OnPlaceToMap, so the station must
        // be placed first.
        PlayWorkingSound();
    }

    public void AddProduct(string productCode, int amount)
    {
        Truck.AddProduct(productCode, amount);
        OnUpdateProductEvent?.Invoke(true);
    }

    public void ClearTruck()
    {
       Truck.ClearAllProduct();
       OnUpdateProductEvent?.Invoke(false);
    }

    public override Vector3 GetProductPlacePoint()
    {
        return ProductPoint.position;
    }

    public override Vector3 GetProductShelfPoint()
    {
        return LookAtPoint.position;
    }

    /// <summary>
    /// Materials share the product points: ProductPoint for drop-off and LookAtPoint for the heap.
    /// </summary>
    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return ProductPoint.position;
    }
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return LookAtPoint.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return IdlePoint.position;
    }

    public override void PauseAllAnimation()
    {
    }

    public override void ResumeAllAnimation()
    {
    }

    public override void OnFacilityUpgrade(int buildingStage, int level)
    {
        levelText.gameObject.SetActive_Check(true);
        levelText.text = level.ToString();
    }

    public void ShowCoinEarnByTruck(string value)
    {
        WorldUIManager.Instance.ShowCoinHint(CoinHintPoint.position,value,0);
    }
    
    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();
        AddTruckAudios();
        
        // The truck's displayed contents are refreshed once the station is placed.
        Truck.UpdateAllProductInTruck();
    }

    private AudioBase _audioBase;

    private void AddTruckAudios()
    {
        _audioBase = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        // Not looped: one sound plays per truck departure, reusing this source.
        _audioBase.SetLoop(false);
        _audioBase.SetPriority(Usual.CalculateBuildingAudioPriority(this));
    }

    protected override void ResetSoundPriority()
    {
        base.ResetSoundPriority();
        _audioBase.SetPriority(Usual.CalculateBuildingAudioPriority(this));
    }

    private void PlayWorkingSound()
    {
        _audioBase.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("卡车动画", true));
    }
    
    private void TryRecycleAudio()
    {
        // The guard makes repeated recycles do nothing, and clearing the field keeps the source
        // from being returned twice.
        if (_audioBase)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(_audioBase);
            _audioBase = null;
        }
    }
}
