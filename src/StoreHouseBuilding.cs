/*
 * Storehouse building that gives the base building logic fixed transform points for collecting
 * products and dropping off materials. It passes incoming products to its ShelfForStoreHouse and
 * shows add-product hints above ProductHintPoint. A looping idle sound starts when the building is
 * placed on the map, and OnRecycle returns that sound to the audio factory.
 */
using UnityEngine;
using Framework;

public class StoreHouseBuilding : BaseBuildingCtrl
{
    public Transform ProductHintPoint;

    //货物放置的开始点
    public Transform getProductPt;
    public Transform productShelfPt;

    //材料放置的开始点
    public Transform putProductPt;
    public Transform putProductShelfPt;
    public ShelfForStoreHouse Shelf;

    private MaterialPropertyBlock props;

    private AudioBase idleAudio;

    /// <summary>
    /// Opens the inventory view, then hides the bottom bar and the other top views.
    /// </summary>
    public override void ShowInfoWhenNormal()
    {
        SingletonDontDestroy<UIManager>.Instance.ShowView<InventoryUI>("InventoryUI", "Normal");
        SingletonDontDestroy<UIManager>.Instance.HideView("MainBottomUI");
        SingletonDontDestroy<UIManager>.Instance.GetView<MainTopUI>("MainTopUI").HideOtherView();
    }

    protected override void OnRecycle()
    {
        TryRecycleAudio();
    }

    public override Vector3 GetProductPlacePoint()
    {
        return getProductPt.position;
    }

    public override Vector3 GetProductShelfPoint()
    {
        return productShelfPt.position;
    }

    /// <summary>
    /// itemCode is ignored, so every material uses the same drop point.
    /// </summary>
    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return putProductPt.position;
    }
    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        return putProductShelfPt.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation() { }

    public override void ResumeAllAnimation() { }

    public override void OnFacilityUpgrade(int buildingStage, int level)
    {
    }

    public void ShowAddProductHint(string productCode, int amount)
    {
        WorldUIManager.Instance.ShowProductHint(productCode,amount,ProductHintPoint.position);
    }

    public void PutProductToStoreHouseShelf(string product, int amount)
    {
        Shelf.AddProduct(product,amount);
    }


    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();

        float priority = Usual.CalculateBuildingAudioPriority(this);

        // The priority is computed from this building before the looping sound starts.
        idleAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        idleAudio.SetLoop(true);
        idleAudio.SetPriority(priority);
        idleAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("仓库转盘", true));
    }

    /// <summary>
    /// Uses idleAudio, which OnPlaceToMap assigns.
    /// </summary>
    protected override void ResetSoundPriority()
    {
        base.ResetSoundPriority();

        float priority = Usual.CalculateBuildingAudioPriority(this);
        idleAudio.SetPriority(priority);
    }

    private void TryRecycleAudio()
    {
        // The guard makes a recycle before placement, or a second recycle, do nothing; clearing
        // the field keeps the sound from being returned twice.
        if (idleAudio)
        {
            Singleton<FactoryManager>.Instance.AudioFactory.RecycleInstance(idleAudio);
            idleAudio = null;
        }
    }
}
