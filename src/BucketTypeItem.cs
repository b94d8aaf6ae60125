/*
 * A carried item with a handle that stands up while carried and folds down when recycled.
 * SetProduct is overridden with an empty body, so no icon texture is set.
 */
using UnityEngine;

/// <summary>
/// 桶类型
/// </summary>
public class BucketTypeItem:CarriedItem
{
    public Transform Handle;
    public void HandleUp()
    {
        Handle.localRotation = Quaternion.Euler(47.486f, -90f, 90f);
    }

    public void HandleDown()
    {
        Handle.localRotation = Quaternion.Euler(-90f, 0f, 0f);
    }

    public override void Recycle()
    {
        base.Recycle();
        HandleDown();
    }

    protected override void SetProduct()
    {
    }

    public override void SetBeCarried()
    {
        base.SetBeCarried();
        HandleUp();
    }
}
