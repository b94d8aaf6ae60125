/*
 * Plays a burst of resource icons flying from one screen point to another. ShowResourceCollect
 * converts both points to local positions, takes ResourceAmount icons from a queue pool, and
 * starts one coroutine per icon that moves it along a curve and returns it to the pool on arrival.
 * InitUI must run first, since it caches the view's settings and seeds the pool with the view's
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class ResourceCollectUI_UILogic : Framework.UILogic
{
    /// <summary>
    /// Cast of the owning view, read for ResourceAmount, ResourceBaseMoveDuration and BurstRadius
    /// during every flight.
    /// </summary>
    private ResourceCollectUI _collectUI;

    public override void InitUI()
    {
        _collectUI = parentUIView as ResourceCollectUI;

        Transform itemRoot = parentUIView.transform;
        // Every child already under the view is treated as a pooled icon, so each one needs an
        // Image component.
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            allResourceImgPool.Enqueue(itemRoot.GetChild(i).GetComponent<Image>());
        }
    }
    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }
    public override void Hide()
    {
        // Hiding stops the flights, so the images still flying go back to the pool here.
        Transform itemRoot = parentUIView.transform;
        for (int i = 0; i < itemRoot.childCount; i++)
        {
            if (itemRoot.GetChild(i).gameObject.activeSelf)
            {
                itemRoot.GetChild(i).gameObject.SetActive(false);
                allResourceImgPool.Enqueue(itemRoot.GetChild(i).GetComponent<Image>());
            }
        }
        parentUIView.gameObject.SetActive(false);
    }

    public void ShowResourceCollect(Vector3 startScreenPoint, Vector3 endScreenPoint, Sprite sprite)
    {
        // Screen pixels become a fraction centred on zero, then scale to the reference resolution;
        // x 810 on a 1080-wide screen gives 0.25, which is 180 on a 720-wide reference.
        Vector3 startPt = new Vector3(startScreenPoint.x / UIManager.Instance.ScreenWidth - 0.5f, startScreenPoint.y / UIManager.Instance.ScreenHeight - 0.5f, startScreenPoint.z);
        Vector3 endPt = new Vector3(endScreenPoint.x / UIManager.Instance.ScreenWidth - 0.5f, endScreenPoint.y / UIManager.Instance.ScreenHeight - 0.5f, endScreenPoint.z);

        Vector3 startPos = new Vector3(startPt.x * UIManager.Instance.ScreenRefWidth, startPt.y * UIManager.Instance.ScreenRefHeight, startPt.z);
        Vector3 endPos = new Vector3(endPt.x * UIManager.Instance.ScreenRefWidth, endPt.y * UIManager.Instance.ScreenRefHeight, endPt.z);

        for (int i = 0; i < _collectUI.ResourceAmount; i++)
        {
            Image tempImg = GetResouorceImg();
            tempImg.sprite = sprite;
            tempImg.transform.localPosition = startPos;
            // Each image runs its own coroutine on the view, so a hidden, inactive view stops them;
            // Hide returns those images to the pool.
            parentUIView.StartCoroutine(ResourceMove_IE(tempImg, startPos, endPos));
        }
    }

    private IEnumerator ResourceMove_IE(Image image, Vector3 startPt, Vector3 endPt)
    {
        // Each flight lasts the base duration give or take up to 0.3 s, so a 1 s base gives
        // flights between 0.7 and 1.3 s and the icons arrive staggered.
        float time = _collectUI.ResourceBaseMoveDuration + UnityEngine.Random.Range(-0.3f, 0.3f);
        float counter = 0;
        // The control point is the start shifted by a random amount within BurstRadius on each
        // axis, so icons fan out before converging on the end point.
        Vector3 middlePt = new Vector3(startPt.x + Random.Range(-_collectUI.BurstRadius, _collectUI.BurstRadius), startPt.y + Random.Range(-_collectUI.BurstRadius, _collectUI.BurstRadius), startPt.z);
        while (counter < time)
        {
            counter += Time.deltaTime;
            float timeProgress = counter / time;
            image.transform.localPosition = PathFinding.Curve.GetBezierPoint(startPt, middlePt, endPt, timeProgress);
            yield return null;
        }

        image.gameObject.SetActive(false);
        allResourceImgPool.Enqueue(image);
    }

    private Image GetResouorceImg()
    {
        if (allResourceImgPool.Count > 0)
        {
            Image tempImage = allResourceImgPool.Dequeue();
            tempImage.gameObject.SetActive(true);
            return tempImage;
        }
        else
        {
            // With an empty pool a new icon is instantiated under the view; it joins the pool once
            // its flight ends.
            return ResourceManager.Instance.LoadPrefabInstance("Resource", "Prefabs/UIPart", parentUIView.transform, true).GetComponent<Image>();
        }
    }

    private Queue<Image> allResourceImgPool = new Queue<Image>();
}
