/*
 * Shows a vertical list of formula items for a building, drawing item controllers from a pool.
 * LoadAllFormulas sizes the content rect to fit the list, then places each item at a computed y.
 * Hide deactivates every shown item and queues it for reuse by later loads, so new items are
 * instantiated only when the pool runs dry. InitUI must run first, because it caches the typed
 * view whose padding and spacing drive the layout.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using Framework;

public class ChooseFormulaUI_UILogic : UILogic
{
    private ChooseFormulaUI _chooseFormulaUI;
    private Transform formulaListRoot;
    private RectTransform formulaListRect;

    private List<SingleFormulaItemCtrl> allShowingFormulaCtrls = new List<SingleFormulaItemCtrl>();

    private Queue<SingleFormulaItemCtrl> allFormulaCtrlPools = new Queue<SingleFormulaItemCtrl>();

    public override void InitUI()
    {
        _chooseFormulaUI = (ChooseFormulaUI) parentUIView;
        
        var trans = parentUIView.transform;
        
        formulaListRoot = trans.Find("Bg/Mask/Content");
        formulaListRect = formulaListRoot.GetComponent<RectTransform>();
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        RecyleAllFormulaItems();
        parentUIView.gameObject.SetActive(false);
    }

    public void LoadAllFormulas(BuildingPlaceSaveData buildingData, List<string> allFormulas)
    {
        // Height is top padding plus bottom padding plus one spacing per item: top 20, bottom 20,
        // spacing 100 and three formulas give 340.
        formulaListRect.sizeDelta = new Vector2(formulaListRect.sizeDelta.x, 
            _chooseFormulaUI.ListTopPadding + _chooseFormulaUI.ListBottomPadding + allFormulas.Count * _chooseFormulaUI.ListSpacingY);

        for (int i = 0; i < allFormulas.Count; i++)
        {
            var formulaCtrl = GetFormulaItemCtrl();

            formulaCtrl.LoadProduct(buildingData, allFormulas[i]);
            formulaCtrl.transform.localPosition = new Vector3(0, CalculateFormulaItemLocalPosY(i), 0);
            allShowingFormulaCtrls.Add(formulaCtrl);
        }
    }

    private float CalculateFormulaItemLocalPosY(int index)
    {
        // Centres item i in its slot, measured downward as negative y: with top 20 and spacing
        // 100, items 0, 1 and 2 sit at -70, -170 and -270.
        return - (_chooseFormulaUI.ListTopPadding + _chooseFormulaUI.ListSpacingY * (index + 0.5f));
    }

    private SingleFormulaItemCtrl GetFormulaItemCtrl()
    {
        if (allFormulaCtrlPools.Count > 0)
        {
            var ctrl = allFormulaCtrlPools.Dequeue();
            ctrl.gameObject.SetActive(true);

            return ctrl;
        }

        // When the pool is empty, a new instance is loaded under the list root and stays in the
        // showing list until recycled.
        return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("SingleFormulaItemCtrl", 
                "Prefabs/UIPart", formulaListRoot, true)
            .GetComponent<SingleFormulaItemCtrl>();
    }

    private void RecyleAllFormulaItems()
    {
        if (allShowingFormulaCtrls.Count > 0)
        {
            for (int i = 0; i < allShowingFormulaCtrls.Count; i++)
            {
                allShowingFormulaCtrls[i].gameObject.SetActive(false);
                allFormulaCtrlPools.Enqueue(allShowingFormulaCtrls[i]);
            }
            
            allShowingFormulaCtrls.Clear();
        }
    }
}
