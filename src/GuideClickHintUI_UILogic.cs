/*
 * Provides a tutorial overlay that forwards clicks and highlights a screen area. Each click first
 * runs a single Action, then passes through every registered Region in the order added. Each
 * region tests whether the point lies inside its screen-space rectangle and, if so, forwards it to
 * a callback or to an IPointerClickHandler. A mask image with its own material copy takes
 * highlight bounds through four shader floats given as screen fractions. Show resets them to the
 * full 0–1 range.
 */
using System;
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuideClickHintUI_UILogic : UILogic
{
    /// <summary>
    /// Property IDs are cached once so the mask bounds can be set by ID without string lookups on
    /// every call.
    /// </summary>
    private static readonly int Left = Shader.PropertyToID("_Left");
    private static readonly int Right = Shader.PropertyToID("_Right");
    private static readonly int Top = Shader.PropertyToID("_Top");
    private static readonly int Bottom = Shader.PropertyToID("_Bottom");

    /// <summary>
    /// Base for click targets: ProcessClick decides whether a click applies to the region, and
    /// OnGizmos draws it for debugging.
    /// </summary>
    public abstract class Region
    {
        public abstract void ProcessClick(PointerEventData eventData);
        public abstract void OnGizmos();
    }

    public abstract class ClickActionReciverRegion : Region
    {
        protected Action<PointerEventData> ClickAction;

        public ClickActionReciverRegion(Action<PointerEventData> clickAction)
        {
            ClickAction = clickAction;
        }

        public void SetNewClickAction(Action<PointerEventData> clickAction)
        {
            ClickAction = clickAction;
        }
    }

    public class RectangularActionReciverRegion : ClickActionReciverRegion
    {
        private Vector2 centerScreenPos;
        private Vector2 size;

        public RectangularActionReciverRegion(Action<PointerEventData> clickAction, Vector2 centerScreenPos, Vector2 size) : base(clickAction)
        {
            this.centerScreenPos = centerScreenPos;
            this.size = size;
        }

        public override void ProcessClick(PointerEventData eventData)
        {
            // Strict comparisons exclude the edges. A region centred at (500,300) with size
            // (200,100) accepts x in (400,600) and y in (250,350).
            if (eventData.position.x < centerScreenPos.x + size.x / 2 && eventData.position.x > centerScreenPos.x - size.x / 2
                                                                      && eventData.position.y < centerScreenPos.y + size.y / 2 && eventData.position.y > centerScreenPos.y - size.y / 2)
            {
                ClickAction?.Invoke(eventData);
            }
        }

        public override void OnGizmos()
        {
            Gizmos.color = new Color(1, 1, 1, 0.4f);
            var point = SingletonDontDestroy<CameraController>.Instance.MainCamera.ScreenToWorldPoint(centerScreenPos);
            point.z = 10;
            // The rectangle is placed through the main camera at z 10, and its pixel size is
            // scaled by 1/100, so a 200×100 region draws as a 2×1 cube.
            var newSize = new Vector3(size.x / 100, size.y / 100, 1);
            Gizmos.DrawCube(point, newSize);
        }
    }

    public abstract class ClickHandlerReciverRegion : Region
    {
        protected IPointerClickHandler ClickHandler;

        public ClickHandlerReciverRegion(IPointerClickHandler clickHandler)
        {
            ClickHandler = clickHandler;
        }

        public void SetNewClickHandler(IPointerClickHandler clickHandler)
        {
            ClickHandler = clickHandler;
        }
    }

    public class RectangularHandlerReciverRegion : ClickHandlerReciverRegion
    {
        private Vector2 centerScreenPos;
        private Vector2 size;

        public RectangularHandlerReciverRegion(IPointerClickHandler clickHandler, Vector2 centerScreenPos, Vector2 size) : base(clickHandler)
        {
            this.centerScreenPos = centerScreenPos;
            this.size = size;
        }

        public override void ProcessClick(PointerEventData eventData)
        {
            // Same centred, edge-exclusive rectangle test as the action region, but the click goes
            // to the stored IPointerClickHandler.
            if (eventData.position.x < centerScreenPos.x + size.x / 2 && eventData.position.x > centerScreenPos.x - size.x / 2
                                                                      && eventData.position.y < centerScreenPos.y + size.y / 2 && eventData.position.y > centerScreenPos.y - size.y / 2)
            {
                ClickHandler?.OnPointerClick(eventData);
            }
        }

        public override void OnGizmos()
        {
            Gizmos.color = new Color(1, 1, 1, 0.4f);
            var point = SingletonDontDestroy<CameraController>.Instance.MainCamera.ScreenToWorldPoint(centerScreenPos);
            point.z = 10;
            var newSize = new Vector3(size.x / 100, size.y / 100, 1);
            Gizmos.DrawCube(point, newSize);
        }
    }

    /// <summary>
    /// Regions checked on every click; duplicates are allowed, and RemoveRegion deletes only the
    /// first matching entry.
    /// </summary>
    private List<Region> allReciverRegions = new List<Region>(3);
    private Image bgImg;
    private GameObject guideClickHint;
    private Image maskImg;
    public Action ClickAction;

    public override void InitUI()
    {
        var panelTrans = parentUIView.transform;
        bgImg = panelTrans.GetComponent<Image>();
        guideClickHint = panelTrans.Find("ClickHint").gameObject;
        maskImg = panelTrans.Find("Mask").GetComponent<Image>();
        // Gives the mask its own material instance, so setting the bounds does not change other
        // images that share the original material.
        maskImg.material = new Material(maskImg.material);
    }

    public override void Show()
    {
        // Left 0, Right 1, Top 1, Bottom 0 spans the whole screen, which clears any highlight from
        // a previous use.
        maskImg.material.SetFloat(Left, 0);
        maskImg.material.SetFloat(Right, 1);
        maskImg.material.SetFloat(Top, 1);
        maskImg.material.SetFloat(Bottom, 0);
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    public void OnClick(PointerEventData eventData)
    {
        OnPointerClick(eventData);
    }

    public void SetRaycastActive(bool active)
    {
        // Toggles whether the background image takes raycasts and can therefore receive pointer
        // clicks.
        bgImg.raycastTarget = active;
    }

    public void ShowGuideClickHint(Vector3 position)
    {
        guideClickHint.SetActive(true);
        guideClickHint.transform.position = position;
    }

    public void HideGuideClickHint()
    {
        guideClickHint.SetActive(false);
    }

    /// <summary>
    /// regionSize is given in reference-resolution units and first scaled to pixels. The bounds are
    /// then divided by the screen size to get fractions. With reference width 1080, screen width
    /// 2160, region width 100 and centre x 1080, the width becomes 200, Left (1080−100)/2160 ≈
    /// 0.454 and Right ≈ 0.546.
    /// </summary>
    public void ShowMaskClickHint(Vector2 screenPos, Vector2 regionSize)
    {
        regionSize.x = regionSize.x * SingletonDontDestroy<UIManager>.Instance.ScreenWidth / SingletonDontDestroy<UIManager>.Instance.ScreenRefWidth;
        regionSize.y = regionSize.y * SingletonDontDestroy<UIManager>.Instance.ScreenHeight / SingletonDontDestroy<UIManager>.Instance.ScreenRefHeight;
        
        var left = (screenPos.x - regionSize.x / 2) / SingletonDontDestroy<UIManager>.Instance.ScreenWidth;
        var right = (screenPos.x + regionSize.x / 2) / SingletonDontDestroy<UIManager>.Instance.ScreenWidth;
        var top = (screenPos.y + regionSize.y / 2) / SingletonDontDestroy<UIManager>.Instance.ScreenHeight;
        var bottom = (screenPos.y - regionSize.y / 2) / SingletonDontDestroy<UIManager>.Instance.ScreenHeight;

        maskImg.gameObject.SetActive(true);
        maskImg.material.SetFloat(Left, left);
        maskImg.material.SetFloat(Right, right);
        maskImg.material.SetFloat(Top, top);
        maskImg.material.SetFloat(Bottom, bottom);
    }

    public void HideMaskClickHint()
    {
        maskImg.gameObject.SetActive(false);
    }
    
    public void SetClickAction(Action clickAction)
    {
        ClickAction = clickAction;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The shared action runs first and fires on every click, wherever it lands; the regions
        // are tested afterwards.
        ClickAction?.Invoke();

        for (int i = 0; i < allReciverRegions.Count; i++)
        {
            allReciverRegions[i].ProcessClick(eventData);
        }
    }

    public void AddRegion(Region region)
    {
        allReciverRegions.Add(region);
    }

    public void RemoveRegion(Region region)
    {
        allReciverRegions.Remove(region);
    }
}
