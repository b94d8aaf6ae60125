/*
 * Places map buildings on the grid, keeps all child sprites' draw order in step, tints them for
 * day and night, and updates sound priority when the camera changes. Awake caches the child
 * SpriteRenderers and their non-white tints by array index. The sorting, layer and day/night
 * methods all walk that same array. A building is set up by SetPosition and OnPlaceToMap, which
 * subscribes ResetSoundPriority to camera events. Recycle then calls the subclass's OnRecycle,
 * removes those subscriptions and resets the sprites to layer "Building" at order 0. Subclasses
 * supply the item and rabbit points, animation pausing and upgrade display, and may extend the
 * sorting and sound hooks.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Core;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The component is required on the prefab, but no code fills the field below from it.
/// </summary>
[RequireComponent(typeof(NavMeshBuildingData))]

public abstract class BaseBuildingCtrl : InteractiveItem
{
    /// <summary>
    /// Grid cell of the building; SetPosition writes it together with the matching world position.
    /// </summary>
    [HideInInspector]
    public Vector2Int RefPos;
    
    public NavMeshBuildingData NavMeshBuildingData;
    public BoxCollider BoxCollider { get; private set; }
    
    public Transform upgradeVFXPt;
    
    protected SpriteRenderer[] allSpriteRenderers;
    /// <summary>
    /// Tints of child sprites that were not pure white at Awake, keyed by their index in
    /// allSpriteRenderers; the day/night methods multiply the global tint by these so coloured
    /// parts keep their hue, while white parts simply take the global tint.
    /// </summary>
    protected Dictionary<int,Color> originalCol = new Dictionary<int, Color>();

    /// <summary>
    /// Optional; GetRabbitSpawnPoint falls back to the building's own position when this is unset.
    /// </summary>
    public Transform RabbitSpawnPoint;
    
    public abstract void ShowInfoWhenNormal();
    protected abstract void OnRecycle();
    public abstract Vector3 GetProductPlacePoint();
    public abstract Vector3 GetProductShelfPoint();
    public abstract Vector3 GetMateritalPlacePoint(string itemCode);
    public abstract Vector3 GetMaterialHeapPoint(string itemCode);
    public abstract Vector3 GetRabbitIdlePoint();
    public abstract void PauseAllAnimation();
    public abstract void ResumeAllAnimation();
    public abstract void OnFacilityUpgrade(int buildingStage,int level);
    
    protected virtual void Awake()
    {
        BoxCollider = GetComponent<BoxCollider>();
        // includeInactive is left false, so only renderers on active children are collected; a
        // sprite activated later is neither sorted nor tinted by this class.
        allSpriteRenderers = transform.GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < allSpriteRenderers.Length; i++)
        {
            // Pure white is skipped because white times any tint equals the tint, which the else
            // branches of the day/night methods already apply.
            if(allSpriteRenderers[i].color != Color.white)
            {
                originalCol.Add(i,allSpriteRenderers[i].color);
            }
        }
    }
    
    public override bool OnClickItem()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("点击设施");
        // Click handling is passed to the environment system with this building; returning true
        // reports the click as consumed.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).OnClickBuilding(this);
        return true;
    }

    public void SetPosition(Vector2Int refPos)
    {
        RefPos = refPos;
        // The grid's x maps to world X and its y to world Z at ground height; for example refPos
        // (3,2) with a BlockSize of 2 gives (6, 0, 4).
        transform.position = new Vector3(refPos.x * EnvironmentManager.BlockSize, 0, refPos.y * EnvironmentManager.BlockSize);
        // Sorting is derived from the new world Z, so it must run after the position is written.
        AutoSetBuildingCurrentSortingOrder();
    }
    
    public void SetBuildingCurrentSortingOrder(int order)
    {
        if(allSpriteRenderers != null && allSpriteRenderers.Length > 0)
        {
            // The first renderer's old order is cached because the loop overwrites it, and every
            // renderer keeps its offset from it; orders 5, 7, 6 with order 20 become 20, 22, 21.
            int firstPreOrder = allSpriteRenderers[0].sortingOrder;
            for(int i = 0; i < allSpriteRenderers.Length; i++)
            {
                int offsetOrder = allSpriteRenderers[i].sortingOrder - firstPreOrder;
                allSpriteRenderers[i].sortingOrder = order + offsetOrder;
            }
            // Subclasses get the old base order so they can shift non-sprite items by the same
            // offset rule.
            SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        }
        else
        {
            // With no sprites, subclasses are told the old base order was 0.
            SetBuildingOtherItemSortingOrder(0, order);
        }
    }
    
    protected virtual void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        
    }

    private void AutoSetBuildingCurrentSortingOrder()
    {
        // EnvironmentManager turns world Z into an order, so a building's draw order depends only
        // on its Z position.
        int order = EnvironmentManager.GetSortingOrderByWorldPosZ(transform.position.z);
        SetBuildingCurrentSortingOrder(order);
    }
    
    /// <summary>
    /// Uses the same offset shift as SetBuildingCurrentSortingOrder and also moves each sprite to
    /// the layer; SetBuildingOtherItemSortingOrder is not called here.
    /// </summary>
    public void SetBuildingCurrentLayerAndOrder(string layer,int order)
    {
        if (allSpriteRenderers != null && allSpriteRenderers.Length > 0)
        {
            int firstPreOrder = allSpriteRenderers[0].sortingOrder;
            for(int i = 0; i < allSpriteRenderers.Length; i++)
            {
                int offsetOrder = allSpriteRenderers[i].sortingOrder - firstPreOrder;
                allSpriteRenderers[i].sortingOrder = order + offsetOrder;
                allSpriteRenderers[i].sortingLayerName = layer;
            }
        } 
    }
    
    public void SetBuildingCurrentLayer(string layer)
    {
        if (allSpriteRenderers != null && allSpriteRenderers.Length > 0)
        {
            for(int i = 0; i < allSpriteRenderers.Length; i++)
            {
                allSpriteRenderers[i].sortingLayerName = layer;
            }
        } 
    }

    public virtual void OnPlaceToMap()
    {
        // Each placement should be matched by one Recycle, since a second subscription would run
        // ResetSoundPriority twice per camera event.
        SingletonDontDestroy<CameraController>.Instance.OnCameraSizeChanged += ResetSoundPriority;
        SingletonDontDestroy<CameraController>.Instance.OnCameraMove += ResetSoundPriority;
    }

    public void Recycle()
    {
        // Subclass cleanup runs first, then the camera handlers are removed and the sprites go
        // back to layer "Building" at order 0.
        OnRecycle();
        SingletonDontDestroy<CameraController>.Instance.OnCameraSizeChanged -= ResetSoundPriority;
        SingletonDontDestroy<CameraController>.Instance.OnCameraMove -= ResetSoundPriority;
        SetBuildingCurrentLayerAndOrder("Building",0);
    }

    public Vector3 GetRabbitSpawnPoint()
    {
        // Unity's bool conversion treats both an unassigned and a destroyed Transform as false.
        if (!RabbitSpawnPoint)
        {
            return transform.position;
        }
        return RabbitSpawnPoint.position;
    }

    public void SwitchToDay()
    {
        for(int i = 0; i < allSpriteRenderers.Length; i++)
        {
            // Unity multiplies colours per channel: a stored tint (1, 0.5, 0.5, 1) with a day
            // colour (0.6, 0.6, 0.8, 1) tweens toward (0.6, 0.3, 0.4, 1).
            if(originalCol.TryGetValue(i,out Color intialCol))
            {
                allSpriteRenderers[i].DOColor(Usual.DaySpriteColor * intialCol,
                    Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
            }
            else
            {
                allSpriteRenderers[i].DOColor(Usual.DaySpriteColor,
                    Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
            }
        }

        // Apart from the sprite tweens, a local value goes 0 to 1 over one second and drives the
        // shared static CurrentDayNightColor from night to day; every building that runs this
        // starts its own tween on that same static.
        float colorCache = 0;
        DOTween.To(() => colorCache, x => colorCache = x, 1, 1f)
            .OnUpdate(
                () =>
                {
                    Usual.CurrentDayNightColor =
                        Color.Lerp(Usual.NightSpriteColor, Usual.DaySpriteColor, colorCache);
                })
            .SetEase(Ease.Linear);
    }
    
    public void SwitchToNight()
    {
        for(int i = 0; i < allSpriteRenderers.Length; i++)
        {
            if(originalCol.TryGetValue(i,out Color intialCol))
            {
                allSpriteRenderers[i].DOColor(Usual.NightSpriteColor * intialCol,
                    Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
            }
            else
            {
                allSpriteRenderers[i].DOColor(Usual.NightSpriteColor,
                    Usual.SwitchDayNightDuration).SetEase(Ease.Linear);
            }
        }

        // Mirrors SwitchToDay, lerping the shared colour from day to night instead.
        float colorCache = 0;
        DOTween.To(() => colorCache, x => colorCache = x, 1, 1f)
            .OnUpdate(
                () =>
                {
                    Usual.CurrentDayNightColor =
                        Color.Lerp(Usual.DaySpriteColor, Usual.NightSpriteColor, colorCache);
                })
            .SetEase(Ease.Linear);
    }

    /// <summary>
    /// Immediate form of SwitchToDay with no tween; the shared CurrentDayNightColor is set at once
    /// as well.
    /// </summary>
    public void SetDay()
    {
        for(int i = 0; i < allSpriteRenderers.Length; i++)
        {
            if(originalCol.TryGetValue(i,out Color intialCol))
            {
                allSpriteRenderers[i].color = Usual.DaySpriteColor * intialCol;
            }
            else
            {
                allSpriteRenderers[i].color = Usual.DaySpriteColor;
            }
        }
        Usual.CurrentDayNightColor = Usual.DaySpriteColor;
    }
    
    public void SetNight()
    {
        for(int i = 0; i < allSpriteRenderers.Length; i++)
        {
            if(originalCol.TryGetValue(i,out Color intialCol))
            {
                allSpriteRenderers[i].color = Usual.NightSpriteColor * intialCol;
            }
            else
            {
                allSpriteRenderers[i].color = Usual.NightSpriteColor;
            }
        }
        Usual.CurrentDayNightColor = Usual.NightSpriteColor;
    }

    /// <summary>
    /// Runs on every camera size change or move once the building is placed; empty here for
    /// subclasses to fill.
    /// </summary>
    protected virtual void ResetSoundPriority()
    {
        
    }
}
