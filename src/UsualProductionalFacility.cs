/*
 * Base class for map buildings that turn materials into products. It looks up its recipe from the
 * building data stored at its map position. Materials jump from their shelves into the input
 * point, products jump from the output point onto the product shelf, and each finished batch is
 * reported to ProductionSystem. Stock changes arrive through UpdateMaterials and UpdateProduct,
 * which run the subclass display hook and then raise the matching event. Subclasses supply the
 * animator, stopping, progress, stock display and clearing. StartProduction scales the animator by
 * the production efficiency, and recycling clears all stock.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using Framework.Core;
using UnityEngine;

/// <summary>
/// 可生产的设施
/// </summary>
public abstract class UsualProductionalFacility : BaseBuildingCtrl
{
    /// <summary>
    /// One shelf per recipe material. MaterialsFlyToSupplier indexes this array by each material's
    /// position in ProductData.Materials, so it needs at least that many entries.
    /// </summary>
    public StorageShelf[] materialsShelf;
    public Transform matInputTf;
    public Transform RabbitDropPoint;
    
    public StorageShelf productShelf;
    public Transform productOutputTf;
    public Transform RabbitCollectPoint;

    public Transform bubblePoint;

    /// <summary>
    /// 基类不用管，由每个具体的设施自行设定
    /// </summary>
    [Space]
    public Animator animator;

    public event Action UpdateMatEvent;
    public event Action UpdateProductEvent;

    /// <summary>
    /// 对应数据
    /// </summary>
    protected ProductData ProductData
    {
        get
        {
            // Looked up again on every read: the environment model maps RefPos to this building's
            // data, and its ProductCode selects the recipe, so each read reflects the current
            // product code.
            var envMdl = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);
            var buildingData = envMdl.GetTargetBuildingData(RefPos);
            return DataManager.Instance.GetProductData(buildingData.ProductCode);
        }
    }
    
    
    /// <summary>
    /// 设施正常的时候，点了属性面板
    /// </summary>
    public override void ShowInfoWhenNormal()
    {
        CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ShowBuildingDetail(this);
    }

    /// <summary>
    /// 开始生产
    /// </summary>
    public virtual void StartProduction(float produceEfficient)
    {
        // Efficiency scales animation playback, so 1.5 plays the work clip one and a half times as
        // fast. Overrides call this base first.
        animator.speed = produceEfficient;
    }
    
    /// <summary>
    /// 停止生产
    /// </summary>
    public abstract void StopProduction();

    /// <summary>
    /// 原料库存变化时的表现
    /// </summary>
    protected abstract void OnMaterialsUpdate(Dictionary<string,int> matsRemains);

    /// <summary>
    /// 产品库存变化时的表现
    /// </summary>
    protected abstract void OnProductUpdate(string productCode, int amount);

    /// <summary>
    /// 更新原料的库存表现
    /// </summary>
    /// <param name="matsRemains"></param>
    public void UpdateMaterials(Dictionary<string,int> matsRemains)
    {
        // The display hook runs before the event, so listeners see the shelves already updated.
        OnMaterialsUpdate(matsRemains);
        UpdateMatEvent?.Invoke();
    }
    /// <summary>
    /// 更新产品的库存表现
    /// </summary>
    public void UpdateProduct(string productCode, int amount)
    {
        OnProductUpdate(productCode,amount);
        UpdateProductEvent?.Invoke();
    }
    /// <summary>
    /// 获取设施生产的进度
    /// </summary>
    public abstract float GetFacilityProduceProgress();

    /// <summary>
    /// 设施生产结束，产品飞往产品架的结束事件
    /// </summary>
    public void OnProduceOverEvent()
    {
        CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).ProcessPruductionComplete(this);
    }
    
    #region 设施升级和资源清理

    /// <summary>
    /// 清空原料与产品库存
    /// </summary>
    public abstract void ClearAllMatAndProduct();
    /// <summary>
    /// 当设施改变公式之前触发
    /// </summary>
    public abstract void OnFacilityChangeFormula(string productCode);
    #endregion

    protected override void OnRecycle()
    {
        // Recycling runs the subclass clear hook so the facility goes back with empty stock.
        ClearAllMatAndProduct();
    }

    #region 设施工作的动画事件

    public virtual void ProductFlytoShelf()
    {
        // One flying item is spawned per unit of output. With a quantity of 3 the items take shelf
        // slots 0, 1 and 2. With a quantity of 0 nothing flies and the completion event is not
        // raised.
        int outputCount = ProductData.SingleOutputQuantity;
        for (int i = 0; i < outputCount; i++)
        {
            var product = Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(ProductData.ProductCode) as CarriedItem;
            var targetPt = productShelf.GetNewItemPos(i);
            // The item is parented to the shelf first, so its world start at the output point is
            // kept and the jump can target the slot's local position.
            product.transform.SetParent(productShelf.transform);
            product.transform.position = productOutputTf.position;
            product.transform.localRotation = Quaternion.identity;
            var time = UnityEngine.Random.Range(0.4f, 0.6f);
            // Each item grows from half size to full over the same random 0.4 to 0.6 second span
            // as its jump.
            product.transform.localScale = Vector3.one * 0.5f;
            product.transform.DOScale(1, time);
            // Only the last item's landing reports completion. Durations are random, so it may
            // land before the others, which are each recycled on their own landing.
            if (i == outputCount - 1)
            {
                product.transform.DOLocalJump(targetPt, UnityEngine.Random.Range(1f, 1.5f), 1, time)
                    .OnComplete(() =>
                    {
                        OnProduceOverEvent();
                        product.Recycle();
                    });
            }
            else
            {
                product.transform.DOLocalJump(targetPt, UnityEngine.Random.Range(1f, 2f), 1, time)
                    .OnComplete(() => product.Recycle());
            }
           
        }
    }
    
    protected void MaterialsFlyToSupplier()
    {
        var mats = ProductData.Materials;
        for (int i = 0; i < mats.Length; i++)
        {
            // The item starts at shelf i, so materialsShelf must line up with the order of
            // ProductData.Materials.
            var mat = Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(mats[i]) as CarriedItem;
            mat.transform.position = materialsShelf[i].transform.position;
            var targetPt = matInputTf.position;
            float time = UnityEngine.Random.Range(0.4f, 0.6f);
            mat.transform.DOScale(0.5f, time);
            if (i == mats.Length - 1)
            {
                mat.transform.DOLocalJump(targetPt, UnityEngine.Random.Range(1f, 1.5f), 1, time)
                    .OnComplete(() =>
                    {
                        mat.Recycle();
                        // Scale is set back to 1 after recycling so a reused pooled item does not
                        // keep the half size from this flight.
                        mat.transform.localScale = Vector3.one;
                        // The last material to land sets the animator's isWork trigger.
                        animator.SetTrigger("isWork");
                    });
            }
            else
            {
                mat.transform.DOLocalJump(targetPt, UnityEngine.Random.Range(1f, 1.5f), 1, time)
                    .OnComplete(() =>
                    {
                        mat.Recycle();
                        mat.transform.localScale = Vector3.one;
                    });
            }
        }
    }
    
    /// <summary>
    /// 设施表现气泡动画的位置
    /// </summary>
    /// <returns></returns>
    public Vector3 GetFacilityLackMatBubblePoint()
    {
        return bubblePoint.transform.position;
    }

    #endregion
    
}
