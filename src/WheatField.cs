/*
 * Wheat field facility that animates a grow-and-harvest cycle on a row of wheat sprites.
 * StartProduction scales the animator, flies the materials in and plays the working sound at the
 * same speed. WheatGrow resets every sprite and runs a coroutine that fades them in and blends
 * through the growth sprites over about three seconds. ShakeWheats, SuckInWheat and the two VFX
 * methods animate watering and harvesting. Stock changes are mirrored onto the material and
 * product shelves, and progress is read from the WheatField_Work clip. Pausing stops the animator,
 * the growth coroutine's steps and the working sound. Two sound sources are taken on placement and
 * returned on recycle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 麦田
/// </summary>
public class WheatField : UsualProductionalFacility
{
    /// <summary>
    /// 麦穗生长的精灵
    /// </summary>
    public Sprite[] wheatSprites;

    /// <summary>
    /// Handle of the running grow coroutine, so WheatGrow can stop it before starting another.
    /// </summary>
    private Coroutine wheatGrowCoroutine;
    /// <summary>
    /// 吸尘器VFX节点
    /// </summary>
    public Transform VacuumParTf;

    public SpriteRenderer[] wheats;
    /// <summary>
    /// 麦子收割机
    /// </summary>
    public Transform wheatCollectorPosTF;
    /// <summary>
    /// 浇水
    /// </summary>
    public Transform waterSpray;
    /// <summary>
    /// 小麦精灵原始位置
    /// </summary>
    private Vector3[] wheatOriginalPos;
    /// <summary>
    /// 暂停播放麦子生长
    /// </summary>
    private bool isPause;

    private Canvas _canvas;
    private Text levelText;

    private AudioBase _audioBase;
    private AudioBase outputAudio;
    
    protected override void Awake()
    {
        base.Awake();
        // Captured once in Awake. Every reset and the harvest lift are measured from these local
        // positions. The sprites start hidden until WheatGrow enables them.
        wheatOriginalPos = new Vector3[wheats.Length];
        for (int i = 0; i < wheatOriginalPos.Length; i++)
        {
            wheatOriginalPos[i] = wheats[i].transform.localPosition;
            wheats[i].enabled = false;
        }
        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }
    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder, int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder, order);
        // Keeps the level board's offset from the building's first order: a canvas at 105 with
        // first order 100, moved to 200, becomes 205.
        int otherOffset = _canvas.sortingOrder - firstPreOrder;
        _canvas.sortingOrder = order + otherOffset;
    }

    public override void StartProduction(float produceEfficient)
    {
        base.StartProduction(produceEfficient);
        // The material flight ends by setting isWork, and the working sound's speed matches the
        // animator's efficiency.
        MaterialsFlyToSupplier();
        
        PlayWorkingSound(produceEfficient);
    }
    public override void StopProduction()
    {
    }

    protected override void OnMaterialsUpdate(Dictionary<string,int> matsRemains)
    {
        // Shelves are filled in the dictionary's enumeration order, one per entry, so
        // materialsShelf needs at least as many shelves as entries.
        var p = 0;
        foreach (var remain in matsRemains)
        {
            materialsShelf[p].UpdateProduct(remain.Key,remain.Value);
            p++;
        }
    }

    protected override void OnProductUpdate(string productCode,int amount)
    {
        productShelf.UpdateProduct(productCode,amount);
    }

    public override float GetFacilityProduceProgress()
    {
        // Reads the first clip on layer 0. Only during WheatField_Work is normalizedTime returned,
        // whose whole part counts finished loops; otherwise the result is 0.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "WheatField_Work")
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        return 0f;
    }
    

    public override void ClearAllMatAndProduct()
    {
       
    }
    public override void OnFacilityUpgrade(int buildingStag,int level)
    {
        // Shows the level board and writes the new level number into it.
        levelText.gameObject.SetActive_Check(true);
        levelText.text = level.ToString();
    }
    public override void OnFacilityChangeFormula(string productCode)
    {
       
    }

    public void PlayVacuumVFX()
    {
        var vacuumVfx = Singleton<VFXManager>.Instance.ShowVFX("VacuumPar");
        vacuumVfx.transform.SetParent(VacuumParTf);
        vacuumVfx.transform.localPosition = Vector3.zero;
        vacuumVfx.PlayVfx();
    }
    
    public void PlayWaterParVFX()
    {
        var spray = Singleton<VFXManager>.Instance.ShowVFX("WaterPar");
        spray.transform.SetParent(waterSpray);
        spray.transform.localPosition = Vector3.zero;
        spray.transform.localRotation = Quaternion.identity;
        spray.transform.localScale = Vector3.one;
        spray.PlayVfx();
        
        var mirroredSpray = Singleton<VFXManager>.Instance.ShowVFX("WaterPar");
        mirroredSpray.transform.SetParent(waterSpray);
        mirroredSpray.transform.localPosition = Vector3.zero;
        mirroredSpray.transform.localRotation = Quaternion.identity;
        // The second spray is turned 180 degrees about Z, so the two emit in opposite directions
        // from the same point.
        mirroredSpray.transform.Rotate(new Vector3(0,0,180));
        mirroredSpray.transform.localScale = Vector3.one;
        mirroredSpray.PlayVfx();
    }
    
    public void SuckInWheat()
    {
        for (int i = 0; i < wheats.Length; i++)
        {
            SpriteRenderer sp = wheats[i];
            // Running tweens from growth or shaking are killed first so they don't fight the
            // harvest motion.
            sp.transform.DOKill();
            sp.DOKill();
            // Lifts each stalk one unit above its rest height in 0.25 to 0.35 seconds, then moves,
            // shrinks and spins it all at once.
            sp.transform.DOLocalMoveY(wheatOriginalPos[i].y+1,UnityEngine.Random.Range(0.25f,0.35f))
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    // The target is the collector plus the same random 0 to 0.5 on both X and Y,
                    // scattering stalks along a diagonal.
                    sp.transform.DOMove(wheatCollectorPosTF.position + new Vector3(1, 1, 0) * UnityEngine.Random.value/2, 
                            UnityEngine.Random.Range(0.4f,0.6f))
                        .SetEase(Ease.InBack);
                    sp.transform.DOScale(0, 0.7f)
                        .SetEase(Ease.InQuad)
                        .OnComplete(() =>
                        {
                            // The stalk is hidden once fully shrunk; WheatGrow later restores its
                            // scale and re-enables it.
                            sp.enabled = false;
                        });
                    // Uses the int overload of Random.Range, giving a whole-degree tilt from -120
                    // to -61.
                    sp.transform.DORotate(new Vector3(0,0,UnityEngine.Random.Range(-120,-60)),0.6f,RotateMode.Fast)
                        .SetEase(Ease.InBounce);
                    
                    
                });
        }
    }

    public void ShakeWheats()
    {
        foreach (var wheat in wheats)
        {
            // Only transform tweens are killed, so a fade still running on the renderer continues.
            // The shake lasts 2 seconds with up to 45 degrees about Z.
            wheat.transform.DOKill();
            wheat.transform.DOShakeRotation(2, new Vector3(0, 0, 45),15,10);
        }
    }

    public void WheatGrow()
    {
        for (int i = 0; i < wheats.Length; i++)
        {
            // Clears tweens left by harvest or shaking, then restores each stalk's pose: invisible
            // in the current day-night tint, tilted -50 degrees about X, at full size.
            wheats[i].transform.DOKill();
            wheats[i].DOKill();
            wheats[i].color = Usual.CurrentDayNightColor.WithCol(a: 0);
            wheats[i].transform.localPosition = wheatOriginalPos[i];
            wheats[i].transform.localRotation = Quaternion.Euler(-50,0,0);
            wheats[i].transform.localScale = Vector3.one;
        }
        // Any earlier coroutine is stopped first, so only one growth runs at a time.
        if (wheatGrowCoroutine != null)
        {
            StopCoroutine(wheatGrowCoroutine);
        }
        wheatGrowCoroutine = StartCoroutine(WheatGrowCo());
    }

    IEnumerator WheatGrowCo()
    {
        // Three seconds are split evenly across the sprites. With 4 sprites each step is 0.75 s: a
        // fade-in on sprite 0, then three blends from sprite j-1 toward sprite j, about 3 s in all
        // plus any paused time.
        float interval = 3f/wheatSprites.Length;
        
        //Fade in
        foreach (var p in wheats)
        {
            p.sprite = wheatSprites[0];
            // _Ratio 0 shows only the base sprite, before any blending.
            p.material.SetFloat("_Ratio",0);
            p.DOFade(1, interval);
            p.enabled = true;
        }
        yield return new UnityEngine.WaitForSeconds(interval);
        //进度条生长
        for (int j = 1; j < wheatSprites.Length; j++)
        {
            foreach (var p in wheats)
            {
                var m = p.material;
                p.sprite = wheatSprites[j - 1];
                m.SetFloat("_Ratio", 0);
                m.DOFloat(1, "_Ratio", interval);
                // Each step tweens _Ratio from 0 to 1 toward sprite j's texture, set as
                // _ChargedTex. The next step swaps that sprite in as the base and restarts at 0.
                m.SetTexture("_ChargedTex",wheatSprites[j].texture);
            }
            // While paused the coroutine waits frame by frame before the step's wait, so growth
            // continues from the step where it stopped.
            while (isPause)
            {
                yield return null;
            }
            yield return new UnityEngine.WaitForSeconds(interval);
        }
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
        // The material heap is always the first shelf's center, whatever item code is asked for.
        return materialsShelf[0].CenterPt.transform.position;
    }
    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }
    public override void PauseAllAnimation()
    {
        // Speed 0 freezes the animator and the flag holds the grow coroutine. Resuming sets the
        // speed back to 1.
        animator.speed = 0;
        isPause = true;
        PauseAllProduceAudio();
    }

    public override void ResumeAllAnimation()
    {
        animator.speed = 1;
        isPause = false;
        ResumeAllProduceAudio();
    }

    protected override void OnRecycle()
    {
        base.OnRecycle();
        // Recycling also hides the level board and returns both sound sources.
        levelText.gameObject.SetActive(false);
        TryRecycleAudio();
    }

    public override void ProductFlytoShelf()
    {
        base.ProductFlytoShelf();
        // The output sound plays once per batch, as the product items start flying.
        outputAudio.Play(SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("物品产出"));
    }

    public override void OnPlaceToMap()
    {
        base.OnPlaceToMap();
        float audioP = Usual.CalculateBuildingAudioPriority(this);
        // Both sources take the priority computed for this building. _audioBase carries the
        // working sound and outputAudio the output sound.
        _audioBase = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        _audioBase.SetLoop(false);
        _audioBase.SetPriority(audioP);
        outputAudio = SingletonDontDestroy<AudioManager>.Instance.GetSoundAudio();
        outputAudio.SetLoop(false);
        outputAudio.SetPriority(audioP);
    }
    protected override void ResetSoundPriority()
    {
        base.ResetSoundPriority();
        float audioP = Usual.CalculateBuildingAudioPriority(this);
        _audioBase.SetPriority(audioP);
        outputAudio.SetPriority(audioP);
    }
    void PlayWorkingSound(float efficient)
    {
        _audioBase.SetPlaySpeed(efficient);
        _audioBase.Play( SingletonDontDestroy<ResourceManager>.Instance.LoadSoundAsset("麦田工作"));
    }

    void TryRecycleAudio()
    {
        // Unity's boolean check skips sources that are already destroyed or recycled, and nulling
        // the fields prevents returning one twice.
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
        // Only the working sound is paused; the output sound is left playing.
        _audioBase.Pause();
    }

    private void ResumeAllProduceAudio()
    {
        _audioBase.Resume();
    }
}
