/*
 * Base for carried items. On Start it looks up the product data for its code, loads that product's
 * icon sprite and puts the texture on the child ItemIcon renderer. Recycle hands the item back to
 * the shared item factory under its code.
 */
using UnityEngine;
using Framework;

/// <summary>
/// 受搬运影响的物品基类
/// </summary>
public class CarriedItem:ItemBaseCtrl
{
    private MeshRenderer render;
    private MaterialPropertyBlock props;

    void Start()
    {
        SetProduct();
    }

    protected virtual  void SetProduct()
    {
        ProductData data = Framework.DataManager.Instance.GetProductData(code);
        render = transform.Find("ItemPlane/ItemIcon").GetComponent<MeshRenderer>();
        var icon = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(data.IconName, "Sprites/ProductIcon");
        
        //通过render.material.texture不是使用了MaterialPropertyBlock，会导致材质丢失，所以一定要使用MaterialPropertyBlock设置render的贴图
        if (props == null)
        {
            // The block is created once and reused on later calls.
            props = new MaterialPropertyBlock();
        }
        render.GetPropertyBlock(props);
        props.SetTexture("_MainTex", icon.texture);
        render.SetPropertyBlock(props);
    }

    public override void Recycle()
    {
        Singleton<FactoryManager>.Instance.ItemFactory.RecycleInstance(code, this);
    }

    public virtual void SetBeCarried()
    {
        
    }
}
