/*
 * Lays out product slots floor by floor and keeps a list of CarriedItem instances that matches a
 * product amount. CalculateAllPos builds the local slot positions once and caches them behind
 * isCaclulate; OnValidate clears that flag so inspector edits are picked up, and OnDrawGizmos
 * draws the slots. UpdateProduct spawns factory items for missing slots up to the amount, recycles
 * the ones beyond it, and then trims the list. GetNewItemPos and GetOutItemPos pick slots relative
 * to the current item count, for items coming in or going out.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Framework;


public class StorageShelf : MonoBehaviour
{
    public int floors;//货架层数
    /// <summary>
    /// numsByFloor and firstTfByFloor are indexed per floor, so each needs at least floors entries.
    /// </summary>
    public List<int> numsByFloor = new List<int>();
    public List<Transform> firstTfByFloor;

    public float interval;

    public Transform CenterPt { get; set; }

    //所有商品的位置
    List<Vector3> allProductPos = new List<Vector3>();
    List<CarriedItem> allProduct = new List<CarriedItem>();

    int produtcNums = 0;
    bool isCaclulate = false;
    bool isInit = false;


    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // Init computes the slots and looks up the child named CenterPt, which callers use as the
        // shelf's reference point.
        if (isInit)
            return;
        CalculateAllPos();

        //center child
        CenterPt = transform.Find("CenterPt");
    }

    public void SetPos()
    {
        CalculateAllPos();
    }

    /// <summary>
    /// Offsets index past the filled slots: with 4 items, index 1 gives slot 5. Past the end it
    /// picks a random slot; the integer Random.Range excludes its upper bound, so the last slot is
    /// never picked.
    /// </summary>
    public Vector3 GetNewItemPos(int index)
    {
        if (allProduct.Count + index < allProductPos.Count)
            return allProductPos[allProduct.Count + index];
        return allProductPos[UnityEngine.Random.Range(0, allProductPos.Count - 1)];
    }

    public Vector3 GetOutItemPos(int index)
    {
        // Index 1 maps to the last filled slot: with 4 items, index 1 gives slot 4 and index 0
        // gives slot 3. Negative results fall back to slot 0.
        int targetindex = index - 1;

        if (allProduct.Count + targetindex < 0)
            return allProductPos[0];
        else if (allProduct.Count + targetindex < allProductPos.Count)
            return allProductPos[allProduct.Count + targetindex];
        else
            return allProductPos[UnityEngine.Random.Range(0, allProductPos.Count - 1)];
    }

    void CalculateAllPos()
    {
        if (isCaclulate)
            return;
        allProductPos.Clear();
        for (int i = 0; i < floors; i++)
        {
            for (int j = 0; j < numsByFloor[i]; j++)
            {
                // Positions are in the shelf's local space: x steps by interval from the floor's
                // first transform, while y and z are copied from it.
                Vector3 firstPos = new Vector3(firstTfByFloor[i].localPosition.x + j * interval, firstTfByFloor[i].localPosition.y, firstTfByFloor[i].localPosition.z);
                allProductPos.Add(firstPos);
            }
        }

        isCaclulate = true;
    }


    private void OnValidate()
    {
        isCaclulate = false;
    }

    Vector3 GetPos(int index)
    {
        // An index past the end is clamped to the last slot.
        if (allProductPos.Count <= index)
            index = allProductPos.Count - 1;
        return allProductPos[index];
    }

    public void UpdateProduct(string productCode, int amount)
    {
        if(!isInit)
            Init();
        produtcNums = Mathf.Min(allProductPos.Count, amount);
        for (int i = 0; i < allProductPos.Count; i++)
        {
            // Slots at or above amount recycle any existing item; slots below it create only the
            // missing ones. Example with 9 slots and 3 items: amount 5 creates items 3 and 4,
            // while amount 1 recycles items 1 and 2.
            if (i >= amount)
            {
                if (i < allProduct.Count)
                    allProduct[i].Recycle();
            }
            else
            {
                if (i >= allProduct.Count)
                {
                    if (i >= allProduct.Count)
                    {
                        CarriedItem carriedItem =
                            Framework.Singleton<Framework.FactoryManager>.Instance.ItemFactory.GetInstance
                                (productCode) as CarriedItem;
                        allProduct.Add(carriedItem);
                        carriedItem.transform.SetParent(transform);
                        carriedItem.transform.localScale = Vector3.one;
                        carriedItem.transform.localPosition = GetPos(i);
                        carriedItem.transform.localRotation = quaternion.identity;
                    }
                }
            }

        }

        // Entries are removed from the end only after the loop above, so the indices that loop
        // used stay valid.
        for (int i = allProduct.Count - 1; i >= amount; i--)
        {
            allProduct.RemoveAt(i);
        }
    }

    private void OnDrawGizmos()
    {
        CalculateAllPos();
        Gizmos.color = Color.red;
        foreach (Vector3 pos in allProductPos)
        {
            // Rotates each local slot and offsets it into world space; the shelf's scale is not
            // applied.
            Gizmos.DrawWireCube(transform.rotation * pos + transform.position, new Vector3(0.5f, 0.35f, 0.5f));
        }
    }
}
