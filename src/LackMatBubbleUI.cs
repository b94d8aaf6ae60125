/*
 * A bubble that shows the icon of a missing material, either looked up by product code or given as
 * a sprite. Closing only fires the animator's isClose trigger. Recycling into
 * LackMatBubbleUIFactory is left to callBack, whose callBackAct Init points at RecycleBubble.
 */
using Framework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LackMatBubbleUI : MonoBehaviour
{
    private Image iconImg;
    public Animator animator;
    /// <summary>
    /// The hash is computed once and shared by every instance.
    /// </summary>
    private static readonly int IsClose = Animator.StringToHash("isClose");
    public AnimatorCallBack callBack;

    /// <summary>
    /// Must run before LoadLackMat, which needs iconImg.
    /// </summary>
    public void Init()
    {
        iconImg = transform.Find("Main/Bubble/Icon").GetComponent<Image>();
        callBack.callBackAct = RecycleBubble;
    }

    public void LoadLackMat(string productCode)
    {
        ProductData productData = DataManager.Instance.GetProductData(productCode);
        iconImg.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(productData.IconName, "Sprites/ProductIcon", true);
    }

    public void LoadLackMat(Sprite sprite)
    {
        iconImg.sprite = sprite;
    }

    public void CloseLackMatUI()
    {
        animator.SetTrigger(IsClose);
    }

    private void RecycleBubble()
    {
        Singleton<FactoryManager>.Instance.LackMatBubbleUIFactory.RecycleInstance(this);
    }
}
