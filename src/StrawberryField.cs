/*
 * Production facility that animates strawberries growing through sprite frames, being sucked into
 * a collector and shaking, and plays vacuum and water effects. It mirrors material and product
 * counts onto StorageShelf instances, and reports progress from the animator's work clip. Awake
 * caches each strawberry's original local position and its "extraSprite" overlay. StrawberryGrow
 * restores those positions each cycle before its coroutine cross-fades the frames.
 * PauseAllAnimation and ResumeAllAnimation stop the animator and hold the grow coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Framework;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class StrawberryField : UsualProductionalFacility
{
    /// <summary>
    /// Ordered growth frames: the first fades in, and each later frame is cross-faded in turn.
    /// </summary>
    public Sprite[] strawberrySprites = null;

    Coroutine strawberryGrowCoroutine;
    public Transform VacuumParTf;
    public SpriteRenderer[] strawberrys = null;
    /// <summary>
    /// One overlay renderer per strawberry, used to fade in the next frame on top of the current
    /// one.
    /// </summary>
    private SpriteRenderer[] strawBerrys_Extra = null;
    public Transform strawberryCollectorPosTF;

    public Transform waterSpray;

    /// <summary>
    /// Captured in Awake and restored by StrawberryGrow after SuckInStrawberry has moved the
    /// berries.
    /// </summary>
    private Vector3[] strawberryOriginalPos = null;

    private bool isPause = false;

    private Text levelText;
    
    

    public override void StartProduction(float produceEfficient)
    {
        //开始工作
        base.StartProduction(produceEfficient);
        //原材料沿轨道进入
        MaterialsFlyToSupplier();
    }

    protected override void Awake()
    {
        base.Awake();
        // Both arrays are sized to strawberrys, and each strawberry needs a child named
        // extraSprite.
        strawberryOriginalPos = new Vector3[strawberrys.Length];
        strawBerrys_Extra = new SpriteRenderer[strawberrys.Length];
        for (int i = 0; i < strawberryOriginalPos.Length; i++)
        {
            strawberryOriginalPos[i] = strawberrys[i].transform.localPosition;
            strawBerrys_Extra[i] = strawberrys[i].transform.Find("extraSprite").GetComponent<SpriteRenderer>();
        }

        _canvas = transform.Find("FacLevelBoard/Canvas").GetComponent<Canvas>();
        levelText = transform.Find("FacLevelBoard/Canvas/Level").GetComponent<Text>();
    }

    
    private Canvas _canvas ;
    protected override void SetBuildingOtherItemSortingOrder(int firstPreOrder,int order)
    {
        base.SetBuildingOtherItemSortingOrder(firstPreOrder,order);
        // Keeps the canvas's offset from the old base order. Example: canvas 12, firstPreOrder 10
        // and order 30 give 32.
        int preIndex = _canvas.sortingOrder - firstPreOrder ;
        _canvas.sortingOrder = order + preIndex;
    }

   
    
    public override void StopProduction()
    {
        //结束工作
    }

    protected override void OnMaterialsUpdate(Dictionary<string, int> matsRemains)
    {
        int i = 0;
        // Shelves are filled in the dictionary's enumeration order, so there must be at least as
        // many material shelves as entries.
        foreach (var mats in matsRemains)
        {
            materialsShelf[i].UpdateProduct(mats.Key, mats.Value);
            i++;
        }
    }

    protected override void OnProductUpdate(string productCode, int amount)
    {
        productShelf.UpdateProduct(productCode, amount);
    }

    public override float GetFacilityProduceProgress()
    {
        // Progress is read only while the first clip on layer 0 is the work clip; normalizedTime
        // can exceed 1 if that state loops.
        if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name == "StrawberryField_Work")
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

    public void PlayVacuumVFX()
    {
        VfxBase vfxBase = Singleton<VFXManager>.Instance.ShowVFX("VacuumPar");
        vfxBase.transform.SetParent(VacuumParTf);
        vfxBase.transform.localPosition = Vector3.zero;
        vfxBase.PlayVfx();
    }

    public void PlayWaterParVFX()
    {
        VfxBase vfxBase01 = Singleton<VFXManager>.Instance.ShowVFX("WaterPar");
        vfxBase01.transform.SetParent(waterSpray);
        vfxBase01.transform.localPosition = Vector3.zero;
        vfxBase01.transform.localRotation = Quaternion.identity;
        vfxBase01.transform.localScale = Vector3.one;

        vfxBase01.PlayVfx();

        VfxBase vfxBase02 = Singleton<VFXManager>.Instance.ShowVFX("WaterPar");
        vfxBase02.transform.SetParent(waterSpray);
        vfxBase02.transform.localPosition = Vector3.zero;
        vfxBase02.transform.localRotation = Quaternion.identity;
        vfxBase02.transform.Rotate(new Vector3(0, 0, 180.0f));
        vfxBase02.transform.localScale = Vector3.one;
        vfxBase02.PlayVfx();
    }

    public void SuckInStrawberry()
    {
        for (int i = 0; i < strawberrys.Length; i++)
        {
            SpriteRenderer strawberry = strawberrys[i];
            // Kills earlier grow or shake tweens on both the transform and the renderer so they
            // don't fight the new ones.
            strawberry.transform.DOKill();
            strawberry.DOKill();
            // Each berry rises 1 unit, then flies to the collector with a random offset of up to
            // 0.5 on x and y while shrinking to zero and spinning on z.
            strawberry.transform.DOLocalMoveY(strawberryOriginalPos[i].y + 1f, UnityEngine.Random.Range(0.25f, 0.35f))
                .SetEase(Ease.OutBack).OnComplete(() =>
                {
                    strawberry.transform.DOMove(strawberryCollectorPosTF.position + 
                                                 new Vector3(1, 1, 0) * UnityEngine.Random.value / 2,
                         UnityEngine.Random.Range(0.4f, 0.6f))
                        .SetEase(Ease.InBack);
                    strawberry.transform.DOScale(0, 0.8f).SetEase(Ease.InQuad);
                    strawberry.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(120, 60)), 0.6f)
                        .SetEase(Ease.InBounce);
                });
        }
    }

    public void ShakeStrawberrys()
    {
        foreach (SpriteRenderer berry in strawberrys)
        {
            berry.transform.DOKill();
            // Shakes for 2 seconds, up to 45 degrees on z, with vibrato 15 and randomness 10.
            berry.transform.DOShakeRotation(2f, new Vector3(0, 0, 45), 15, 10);
        }
    }

    public void StrawberryGrow()
    {
        for (int i = 0; i < strawberrys.Length; i++)
        {
            strawberrys[i].transform.DOKill();
            strawberrys[i].DOKill();
            // Made transparent so the coroutine can fade it in.
            strawberrys[i].color = new Color(1, 1, 1, 0);
            strawberrys[i].transform.localPosition = strawberryOriginalPos[i];
            strawberrys[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            strawberrys[i].transform.localScale = Vector3.one;
        }

        // Stops any earlier run so two coroutines don't swap the same sprites.
        if (strawberryGrowCoroutine != null)
        {
            StopCoroutine(strawberryGrowCoroutine);
        }
        strawberryGrowCoroutine = StartCoroutine(StrawberryGrowCo());

    }

    IEnumerator StrawberryGrowCo()
    {
        // The whole growth takes about 2 seconds; with 4 sprites, each step lasts 0.5 seconds.
        float interval = 2f / strawberrySprites.Length;
        for (int i = 0; i < strawberrys.Length; i++)
        {
            SpriteRenderer tmp = strawberrys[i];
            tmp.sprite = strawberrySprites[0];
            // The overlay starts hidden, tinted with the current day/night colour.
            strawBerrys_Extra[i].color = Usual.CurrentDayNightColor.WithCol(a: 0);
            tmp.DOFade(1, interval);
        }
        yield return new UnityEngine.WaitForSeconds(interval);

        for (int j = 1; j < strawberrySprites.Length; j++)
        {
            for (int i = 0; i < strawberrys.Length; i++)
            {
                // Frame j-1 fades out while the overlay fades in frame j, so the newest frame ends
                // up visible on the overlay. With 3 frames, the steps are j=1 and j=2.
                strawberrys[i].sprite = strawberrySprites[j - 1];
                strawberrys[i].color = Usual.CurrentDayNightColor.WithCol(a: 1);
                strawBerrys_Extra[i].color = Usual.CurrentDayNightColor.WithCol(a: 0);
                strawberrys[i].DOFade(0, interval);
                strawBerrys_Extra[i].DOFade(1, interval);
                strawBerrys_Extra[i].sprite = strawberrySprites[j];
            }

            //若在暂停状态，不往下执行,阻塞协程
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

    public override Vector3 GetProductShelfPoint()
    {
        // CenterPt is the child that StorageShelf.Init finds by name.
        return productShelf.CenterPt.transform.position;
    }

    public override Vector3 GetMateritalPlacePoint(string itemCode)
    {
        return RabbitDropPoint.transform.position;
    }

    public override Vector3 GetMaterialHeapPoint(string itemCode)
    {
        // Every material uses the first material shelf, whatever the itemCode.
        return materialsShelf[0].CenterPt.transform.position;
    }

    public override Vector3 GetRabbitIdlePoint()
    {
        return transform.position;
    }

    public override void PauseAllAnimation()
    {
        // Speed 0 freezes the animator, and isPause holds the grow coroutine between steps.
        animator.speed = 0;
        isPause = true;
    }

    public override void ResumeAllAnimation()
    {
        animator.speed = 1;
        isPause = false;
    }

    protected override void OnRecycle()
    {
        base.OnRecycle();
        // Hides the level board; OnFacilityUpgrade shows it again.
        levelText.gameObject.SetActive(false);
    }
}
