/*
 * Lists the truck's cargo as one pooled CargoCaseCtrl per product code, in the order of the
 * TruckModel list. Show appends a case for each entry to whatever is already showing; AddCargo
 * appends more, OnClickTryToSoldSingleItem removes one, and RecycleAllCases empties the list into
 * the pool.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;

public class TruckCargoListUI_UILogic : Framework.UILogic
{
    private Queue<CargoCaseCtrl> allCasePool = new Queue<CargoCaseCtrl>();
    private List<CargoCaseCtrl> allShowingCases = new List<CargoCaseCtrl>();

    private Transform itemRoot;

    public override void InitUI()
    {
        Transform root = parentUIView.transform;
        itemRoot = root.Find("Mask/Content");
    }

    public override void Show()
    {
        LoadAllCargos();
        parentUIView.gameObject.SetActive(true);
    }

    public override void Hide()
    {
        parentUIView.gameObject.SetActive(false);
    }

    private void LoadAllCargos()
    {
        List<string> allCargos = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.Model.GetModel<TruckModel>(Framework.Core.ModelFlag.Truck).AllProductsInTruckShowToPlayer;

        for (int i = 0; i < allCargos.Count; i++)
        {
            CargoCaseCtrl tempCtrl = GetCase();
            tempCtrl.LoadItem(allCargos[i]);
            // Placing the case at the current showing count keeps visible cases in model order
            // ahead of inactive pooled ones; with three showing, the next case goes to index 3.
            tempCtrl.transform.SetSiblingIndex(allShowingCases.Count);
            allShowingCases.Add(tempCtrl);
        }
    }

    private CargoCaseCtrl GetCase()
    {
        if (allCasePool.Count > 0)
        {
            CargoCaseCtrl tempCtrl = allCasePool.Dequeue();
            tempCtrl.gameObject.SetActive(true);
            return tempCtrl;
        }
        else
        {
            CargoCaseCtrl tempCtrl = ResourceManager.Instance.LoadPrefabInstance("CargoCaseCtrl", "Prefabs/UIPart", itemRoot, true).GetComponent<CargoCaseCtrl>();
            // Only fresh instances get Init; pooled cases keep the link set when they were first
            // created.
            tempCtrl.Init(this);
            return tempCtrl;
        }
    }

    public void RecycleAllCases()
    {
        if (allShowingCases.Count > 0)
        {
            for (int i = 0; i < allShowingCases.Count; i++)
            {
                allShowingCases[i].gameObject.SetActive(false);
                allCasePool.Enqueue(allShowingCases[i]);
            }
            // Clearing after the loop keeps the indices stable while the cases are queued.
            allShowingCases.Clear();
        }
    }

    public void AddCargo(string productCode, int amount)
    {
        // Each unit of amount gets its own case, so adding 3 of one product shows three identical
        // cases.
        for (int i = 0; i < amount; i++)
        {
            CargoCaseCtrl tempCtrl = GetCase();
            tempCtrl.LoadItem(productCode);
            tempCtrl.transform.SetSiblingIndex(allShowingCases.Count);
            allShowingCases.Add(tempCtrl);
        }
    }

    public void OnClickTryToSoldSingleItem(CargoCaseCtrl caseCtrl)
    {
        caseCtrl.gameObject.SetActive(false);
        // The case leaves the showing list and returns to the pool; the truck model is not changed
        // here.
        allShowingCases.Remove(caseCtrl);
        allCasePool.Enqueue(caseCtrl);
    }
}
