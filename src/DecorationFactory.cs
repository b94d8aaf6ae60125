using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 装饰物工厂
/// </summary>
public class DecorationFactory : IFactory<SpriteRenderer>
{
    /// <summary>
    /// 建筑装饰物的缓存池
    /// </summary>
    private Queue<SpriteRenderer> allDecorationRendererPool = new Queue<SpriteRenderer>();

    public SpriteRenderer GetInstance(params object[] args)
    {
        //for idx 0 为父transform
        //for idx 1 为deco数据

        Transform parent = args[0] as Transform;
        DecorationData deco = args[1] as DecorationData;
        // Pooled renderers carry no extra script (see RecycleInstance), so they serve only data
        // without one; they are moved under this call's parent, and the caller sets the sprite.
        if (allDecorationRendererPool.Count > 0 && deco.ExtraScripts.IsNullOrEmpty())
        {
            SpriteRenderer cache = allDecorationRendererPool.Dequeue();
            cache.gameObject.SetActive(true);
            cache.transform.SetParent(parent);
            return cache;
        }

        GameObject obj = new GameObject("Decoration");
        obj.transform.SetParent(parent);
        // New decorations are tilted 40 degrees on X, and sorted on the Building layer.
        obj.transform.rotation = Quaternion.Euler(40, 0, 0);
        SpriteRenderer decoRenderer = obj.AddComponent<SpriteRenderer>();
        decoRenderer.sortingLayerName = "Building";
        // ExtraScripts must be a full type name in the calling assembly; an unknown name yields a
        // null type for AddComponent.
        if (!deco.ExtraScripts.IsNullOrEmpty())
        {
            //获取并添加脚本
            var classType = System.Reflection.Assembly.GetCallingAssembly().GetType(deco.ExtraScripts);
            obj.AddComponent(classType);
        }
        return decoRenderer;
    }

    public void RecycleInstance(params object[] args)
    {
        //for idx 0是装饰物的spriteRenderer
        SpriteRenderer decoRenderer = args[0] as SpriteRenderer;
        // A decoration with an extra script is destroyed with it instead of being pooled.
        if (decoRenderer.GetComponent<MonoBehaviour>() != null)
        {
            Object.Destroy(decoRenderer.gameObject);
            return;
        }
        decoRenderer.gameObject.SetActive(false);
        allDecorationRendererPool.Enqueue(decoRenderer);
    }
}
