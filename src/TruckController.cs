/*
 * Shows the products on the truck as a grid of pooled items under productStartPoint. AddProduct
 * and UpdateAllProductInTruck take items from ItemFactory and place each one at the next free grid
 * cell, and ClearAllProduct returns them all to the factory. The Animator's MoveOut trigger and
 * two callbacks tie the truck's departure and return to TruckSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;
using Framework.Core;

public class TruckController : MonoBehaviour
{
    public Transform productStartPoint;
    public int ProductRow;
    public float RowHeight;
    public int ProductColumn;
    public float ColumnWight;

    /// <summary>
    /// Items are kept in placement order, and Count is the grid index of the next item. 18 is only
    /// the starting capacity.
    /// </summary>
    private List<CarriedItem> allItemsOnTruck = new List<CarriedItem>(18);

    private Animator m_Animator;

    public void AddProduct(string productCode, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // Cells fill row by row. With ProductColumn 6, the eighth item (Count 7) goes to
            // column 1, row 1, at local position (ColumnWight, RowHeight, 0).
            int columnIndex = allItemsOnTruck.Count % ProductColumn;
            int rowIndex = allItemsOnTruck.Count / ProductColumn;

            CarriedItem item = (CarriedItem)Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(productCode);
            item.transform.SetParent(productStartPoint);
            item.transform.localPosition = new Vector3(ColumnWight * columnIndex, RowHeight * rowIndex, 0);
            item.transform.localRotation = Quaternion.Euler(90, 0, 0);
            item.transform.localScale = Vector3.one;

            allItemsOnTruck.Add(item);
        }
    }

    public void ClearAllProduct()
    {
        for (int i = 0; i < allItemsOnTruck.Count; i++)
        {
            // Each item goes back to the factory under its own code; its rotation and scale are
            // then reset on the instance.
            Singleton<FactoryManager>.Instance.ItemFactory.RecycleInstance(allItemsOnTruck[i].code, allItemsOnTruck[i]);

            allItemsOnTruck[i].transform.rotation = Quaternion.identity;
            allItemsOnTruck[i].transform.localScale = Vector3.one;
        }

        allItemsOnTruck.Clear();
    }

    public void UpdateAllProductInTruck()
    {
        List<string> productCodes = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<TruckModel>(ModelFlag.Truck).AllProductsInTruckShowToPlayer;

        // Every code in TruckModel's list is appended without clearing first, so the grid
        // continues after the items already on the truck.
        for (int i = 0; i < productCodes.Count; i++)
        {
            int columnIndex = allItemsOnTruck.Count % ProductColumn;
            int rowIndex = allItemsOnTruck.Count / ProductColumn;

            CarriedItem item = (CarriedItem)Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(productCodes[i]);
            item.transform.SetParent(productStartPoint);
            item.transform.localPosition = new Vector3(ColumnWight * columnIndex, RowHeight * rowIndex, 0);
            item.transform.localRotation = Quaternion.Euler(90, 0, 0);
            item.transform.localScale = Vector3.one;

            allItemsOnTruck.Add(item);
        }
    }

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    /// <summary>
    /// The trigger hash is computed once and shared by all trucks.
    /// </summary>
    static readonly int MoveOut = Animator.StringToHash("MoveOut");
    public void TruckMoveOut()
    {
        m_Animator.SetTrigger(MoveOut);
    }

    public void OnTruckMoveOutOfTheFarm()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<TruckSystem>(SystemFlag.Truck).ClearTruck();
    }

    public void OnTruckBackToFarm()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<TruckSystem>(SystemFlag.Truck).TruckComeBack();
    }
}
