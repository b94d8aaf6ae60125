/*
 * Shows products on a grid shelf and, on a timer, sends the front item around a rotating track
 * into the storehouse. AddProduct fills free slots up to ShelfShowingMaxAmount and queues any
 * extra product codes. Every PutItemTimeInterval seconds, Update takes the first shown item, moves
 * one queued code onto the shelf, and lays the grid out again. It then starts a coroutine that
 * orbits the item around itemRotateRefPt for SingleItemRotateTime. After the orbit, the item is
 * recycled and its code is credited to the player's storehouse. isRunning gates both the timer and
 * the orbit loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShelfForStoreHouse : MonoBehaviour
{
    [HideInInspector]
    public bool isRunning = true;
    public Transform itemStartPt; //物品开始点
    public Transform itemRotateStartPt;//物品放goods的开始点
    public Transform itemRotateRefPt; //物品围绕的点
    public float RotateSpeed = 2;    //旋转的速度


    public float SpacingX;      //物品排布的间隔
    public float SpacingY;      //物品间距
    public float SingleItemRotateTime = 1; //单个物品转动的时间

    public float PutItemTimeInterval;   //推出物品的时间间隔
    private float timeIntervalCounter;  //时间间隔推出物品的技术

    private PlayerSystem _playerSystem;

    /// <summary>
    /// Fetched from the framework singleton on first use and cached in _playerSystem after that.
    /// </summary>
    public PlayerSystem PlayerSystem
    {
        get
        {
            if (_playerSystem == null)
            {
                _playerSystem = Framework.SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System
                    .GetSystem<PlayerSystem>(Framework.Core.SystemFlag.Player);
            }

            return _playerSystem;
        }
    }

    public int ShelfShowingMaxAmount = 9;   //设置架子上最大陈列数量
    public int AmountPerLine = 3;           //每行的数量
    List<ItemBaseCtrl> allShowingItemAtShelf = new List<ItemBaseCtrl>();   //所有正在陈列的物品
    Queue<string> productNotShowingAtShelf=new Queue<string>();

    void Update()
    {
        if(!isRunning)return;
        timeIntervalCounter+= Time.deltaTime;
        // The && means PutItemToTrack runs only once the interval has passed. The counter resets
        // only when an item was actually sent, so on an empty shelf it keeps growing and the next
        // added item goes out on the following frame.
        if(timeIntervalCounter>=PutItemTimeInterval&&PutItemToTrack())   //定时触发
        {
            
            timeIntervalCounter = 0;  //重置计时的时间
        }
    }

   

    bool PutItemToTrack()
    {
        if (allShowingItemAtShelf.Count > 0)
        {
            ItemBaseCtrl item = allShowingItemAtShelf[0];
            // Removing index 0 and then re-laying out every remaining item shifts each one forward
            // by one grid slot.
            allShowingItemAtShelf.RemoveAt(0);
            // At most one queued product is promoted per dispatch, so the shown count stays
            // constant while the queue still has codes.
            if (productNotShowingAtShelf.Count >0)
            {
                ItemBaseCtrl queuedItem = Framework.Singleton<Framework.FactoryManager>.Instance.ItemFactory.GetInstance(productNotShowingAtShelf.Dequeue());
                queuedItem.transform.SetParent(itemStartPt);
                queuedItem.transform.localScale = Vector3.one;
                queuedItem.transform.localRotation = Quaternion.identity;
                // Appended at the end of the list; the loop below gives it its grid position.
                allShowingItemAtShelf.Add(queuedItem);
            }
          StartCoroutine(ItemMoveByTrack_IE(item));
            for (int i = 0; i < allShowingItemAtShelf.Count; i++)
            {
                allShowingItemAtShelf[i].transform.localPosition = GetItemLocalPos(i);
            }
            return true;
        }

        return false;
    }

    IEnumerator ItemMoveByTrack_IE(ItemBaseCtrl item)
    {
        float timeCounter = 0;
        item.transform.position = itemRotateStartPt.position;
        // If isRunning turns false, the orbit stops early, but the item is still recycled and
        // credited below.
        while (timeCounter < SingleItemRotateTime && isRunning)
        {
            timeCounter += Time.deltaTime;
            // RotateSpeed is in degrees per second, so RotateSpeed 2 with SingleItemRotateTime 1
            // turns the item about 2 degrees in total.
            item.transform.RotateAround(itemRotateRefPt.position, Vector3.up, RotateSpeed * Time.deltaTime);
            item.transform.LookAt(itemRotateRefPt.position,Vector3.up);
            yield return null;
        }
      
        item.Recycle();
        PlayerSystem.AddProductToStoreHouseByTrack(item.code);
    }

    //添加货物到这个店铺
    public void AddProduct(string productCode,int amount)
    {
        // Counts the free slots. Example: max 9 with 7 showing and amount 5 gives 2 free, so 2
        // items are spawned and 3 codes are queued.
        int ableAmountOfThisGoods = ShelfShowingMaxAmount - allShowingItemAtShelf.Count;
        int counter = 0;
        if (amount > ableAmountOfThisGoods)
        {
            counter = ableAmountOfThisGoods;
            int extraAmount = amount - ableAmountOfThisGoods;
            for (int i = 0; i < extraAmount; i++)
            {
                productNotShowingAtShelf.Enqueue(productCode);
            }
        }

        else
        {
            
            counter = amount;
        }

        for (int i = 0; i < counter; i++)
        {
            ItemBaseCtrl item= Framework.Singleton<Framework.FactoryManager>.Instance.ItemFactory.GetInstance(productCode);
            item.transform.SetParent(itemStartPt);
            item.transform.localScale = Vector3.one;
            item.transform.localRotation = Quaternion.identity;
            // The index equals the current count, so each new item takes the next free grid slot.
            item.transform.localPosition = GetItemLocalPos(allShowingItemAtShelf.Count);
            allShowingItemAtShelf.Add(item);
        }
 
    }

    Vector3 GetItemLocalPos(int index)
    {
        int column = index % AmountPerLine;
        int line = index / AmountPerLine;
        return new Vector3(column * SpacingX, line * SpacingY, 0);
    }


  
}
