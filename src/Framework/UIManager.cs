/*
 * Persistent manager that owns five layer roots found by name among its children and tracks the
 * views currently showing by name. It gets and returns view instances through FactoryManager's
 * UIViewFactory. InitUIManager must run first, since the layer dictionary is null until then; it
 * also locks the screen to portrait and records screen and safe-area sizes. ShowView puts a view
 * on top of a layer and registers it, HideView hides, unregisters and recycles it, and GetView
 * sees only registered views.
 */
using System.Collections;
using System.Collections.Generic;
using Framework;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Framework
{
    public class UIManager : SingletonDontDestroy<UIManager>
    {
        #region 数据定义

        /// <summary>
        /// Offset of length 5 at 40 degrees up and behind: about (0, 3.21, -3.83).
        /// </summary>
        public readonly static Vector3 WorldUIOffset =
            new Vector3(0, 5 * Mathf.Sin(40 * Mathf.Deg2Rad), -5 * Mathf.Cos(40 * Mathf.Deg2Rad));

        public float ScreenResolutionRate { get; private set; }

        public const string BackgroundLayer = "Background";
        public const string NormalLayer = "Normal";
        public const string TipsLayer = "Tips";
        public const string GuideHint = "GuideHint";
        public const string OutGameLayer = "OutGame";

        const float referenceWidth = 1080f;

        /// <summary>
        /// Keyed by view name, so at most one instance of each view shows at a time.
        /// </summary>
        private Dictionary<string, UIView> allShowingUIViews = new Dictionary<string, UIView>();
        private Dictionary<string, Transform> allUIRoots;

        float screenSafeTopHeight = 0;
        float screenSafeBottomHeight = 0;

        public float ScreenHeight, ScreenWidth;
        public float ScreenRefHeight, ScreenRefWidth;

        #endregion

        public void InitUIManager()
        {
            allUIRoots = new Dictionary<string, Transform>(5);
            allUIRoots[BackgroundLayer] = transform.Find(BackgroundLayer);
            allUIRoots[NormalLayer] = transform.Find(NormalLayer);
            allUIRoots[TipsLayer] = transform.Find(TipsLayer);
            allUIRoots[GuideHint] = transform.Find(GuideHint);
            allUIRoots[OutGameLayer] = transform.Find(OutGameLayer);
            ScreenResolutionAdaptation();
        }

        public void HideAllLayer()
        {
            foreach (var item in allUIRoots)
            {
                // Each layer root needs a CanvasGroup; hiding is instant while ShowAllLayer fades
                // back in over 0.3 seconds.
                item.Value.GetComponent<CanvasGroup>().alpha = 0;
            }
        }

        public void ShowAllLayer()
        {
            foreach (var item in allUIRoots)
            {
                item.Value.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
            }
        }

        public void SetUICamera(Camera camera)
        {
            foreach (var uiRoot in allUIRoots.Values)
            {
                Canvas rootCanvas = uiRoot.GetComponent<Canvas>();
                rootCanvas.worldCamera = camera;
                rootCanvas.planeDistance = 0.5f;
            }
        }

        #region 屏幕适配相关

        private void ScreenResolutionAdaptation()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;

            ScreenHeight = Screen.height;
            ScreenWidth = Screen.width;
            // Height over width: a 1080x2340 portrait screen gives 2.1667 and a reference height
            // of 1080 × 2.1667 = 2340.
            ScreenResolutionRate = (float) Screen.height / Screen.width;
            ScreenRefWidth = referenceWidth;
            ScreenRefHeight = referenceWidth * ScreenResolutionRate;
            StartCoroutine(ResolutionAdaptation_IE());
        }

        IEnumerator ResolutionAdaptation_IE()
        {
            // The safe area is read at the end of the frame; until then both insets stay 0, so
            // views shown earlier get no safe-area margins.
            yield return new WaitForEndOfFrame();

            Rect safeRect = Screen.safeArea;
            screenSafeBottomHeight = safeRect.y;
            // The top inset is what lies above the safe rect: height 2340, safe y 100 and safe
            // height 2100 give bottom 100 and top 140.
            screenSafeTopHeight = Screen.height - screenSafeBottomHeight - safeRect.height;
        }

        #endregion

        #region 公用方法

        public T GetView<T>(string uiviewName) where T : UIView
        {
            if (allShowingUIViews.TryGetValue(uiviewName, out var view))
            {
                // Only showing views are found; a wrong T makes the cast throw.
                return (T) view;
            }

            return null;
        }


        public UIView GetView(string uiviewName)
        {
            if (allShowingUIViews.TryGetValue(uiviewName, out var view))
            {
                return view;
            }

            return null;
        }

        public T ForceGetView<T>(string uiviewName) where T : UIView
        {
            if (allShowingUIViews.TryGetValue(uiviewName, out var view))
            {
                return (T) view;
            }

            // When the view is not showing, the factory is asked instead, and the view is not
            // registered here.
            if (FactoryManager.Instance.UIViewFactory.TryGetView(uiviewName, out view))
            {
                return (T) view;
            }

            return null;
        }

        public T ShowView<T>(string uiviewName, string uiviewRoot = NormalLayer) where T : UIView
        {
            // The layer name must be one of the five keys or the indexer throws.
            Transform viewRoot = allUIRoots[uiviewRoot];
            if (allShowingUIViews.TryGetValue(uiviewName, out var view))
            {
                // An already-showing view is only moved to the top of its layer, re-parented if
                // the layer differs; Show is not called again.
                if (view.UIRoot == viewRoot)
                {
                    view.transform.SetAsLastSibling();
                }
                else
                {
                    view.transform.SetParent(viewRoot);
                    view.transform.SetAsLastSibling();
                    view.UIRoot = viewRoot;
                }
            }
            else
            {
                // A new view comes from the factory and is parented and put last so it draws above
                // the layer's other views. It is fitted to the safe area if it asks, and it is
                // registered after Show.
                view = FactoryManager.Instance.UIViewFactory.GetInstance(uiviewName, viewRoot);
                view.transform.SetParent(viewRoot);
                view.transform.SetAsLastSibling();
                view.UIRoot = viewRoot;
                //根据条件调整界面所在父类大小位置
                if (view.IsAutoAdjustSafeArea())
                {
                    SetViewAutoAdjustSafeArea(view);
                }

                view.Show();
                allShowingUIViews[uiviewName] = view;
            }

            return (T) view;
        }

        private void SetViewAutoAdjustSafeArea(UIView view)
        {
            RectTransform rectTransform = view.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1f, 1f);
            rectTransform.pivot = Vector2.one * 0.5f;
            // Stretches the view to its parent and insets it by the stored bottom and top
            // safe-area heights.
            rectTransform.offsetMin = new Vector2(0, screenSafeBottomHeight);
            rectTransform.offsetMax = new Vector2(0, -screenSafeTopHeight);
        }

        public void HideView(string uiViewName)
        {
            // Names that are not showing are ignored; the view is hidden and unregistered before
            // the factory recycles it.
            if (allShowingUIViews.TryGetValue(uiViewName, out var view))
            {
                view.Hide();
                allShowingUIViews.Remove(uiViewName);
                FactoryManager.Instance.UIViewFactory.RecycleInstance(uiViewName, view);
            }
        }

        public bool IsUIShowing(string uiviewName)
        {
            return allShowingUIViews.ContainsKey(uiviewName);
        }

        #endregion
    }
}
