/*
 * Shows the player's storehouse contents as a four-column grid of reused item controls, filtered
 * by one of four product-type tabs. InitUI builds one Handler per tab button, and each tab click
 * goes through SwitchHandler. SwitchHandler first hides the previous handler, which re-enables its
 * button and recycles every shown item into the pool; the new handler then disables its own button
 * and fills the grid from the player model. Show always starts on the raw-material tab, and Hide
 * needs the handler that Show set. Item controls come from a queue and are only instantiated under
 * itemRoot when the queue is empty.
 */
using Framework;
using Framework.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryUI_UILogic : UILogic
{
    private InventoryUI inventoryUI;
    private Transform itemRoot;
    private Handler currentHandler;
    private Handler rawMatHandler;
    private Handler breadHandler;
    private Handler cookieHandler;
    private Handler cakeHandler;

    /// <summary>
    /// Controls currently in the grid, in grid order; its Count is the index of the next free cell.
    /// </summary>
    private List<SingleInventoryItemCtrl> allShowingInventoryItems = new List<SingleInventoryItemCtrl>();
    /// <summary>
    /// Hidden controls waiting for reuse; they are never destroyed, so the pool grows to the
    /// largest number of items shown at once.
    /// </summary>
    private Queue<SingleInventoryItemCtrl> allInventoryItemPools = new Queue<SingleInventoryItemCtrl>();

    public override void InitUI()
    {
        inventoryUI = (InventoryUI)parentUIView;
        var tran = parentUIView.transform;
        itemRoot = tran.Find("Bg/ItemRoot");

        rawMatHandler = new Handler(this, ProductType.RawMat, tran.Find("Bg/ItemType/RawMatBtn").GetComponent<Button>());
        breadHandler = new Handler(this, ProductType.Bread, tran.Find("Bg/ItemType/BreadBtn").GetComponent<Button>());
        cookieHandler = new Handler(this, ProductType.Cookie, tran.Find("Bg/ItemType/CookieBtn").GetComponent<Button>());
        cakeHandler = new Handler(this, ProductType.Cake, tran.Find("Bg/ItemType/CakeBtn").GetComponent<Button>());
    }

    public override void Show()
    {
        parentUIView.gameObject.SetActive(true);
        // currentHandler is null here after a Hide, so SwitchHandler has nothing to hide before
        // loading the raw-material tab.
        SwitchHandler(rawMatHandler);
        SingletonDontDestroy<SDKManager>.Instance.RabbitOtherWareHouseUIOpen();
    }

    public override void Hide()
    {
        // Assumes Show has run, because currentHandler is null before the first Show and after
        // each Hide.
        currentHandler.OnHide();
        // Cleared so the next Show does not hide this handler a second time.
        currentHandler = null;
        parentUIView.gameObject.SetActive(false);
        SingletonDontDestroy<SDKManager>.Instance.RabbitOtherWareHouseUIClose();
    }

    private void ShowInventoryItems(Dictionary<string, int> productInfos)
    {
        foreach (var info in productInfos)
        {
            // Products with a zero count are skipped and take no grid cell.
            if (info.Value != 0)
            {
                var ctrl = GetInventoryItem();
                ctrl.LoadItem(info.Key, info.Value);
                // The cell index is read before the Add, so the first item lands in cell 0, the
                // second in cell 1, and so on.
                ctrl.transform.localPosition = CalculateItemCtrlLocalPosition(allShowingInventoryItems.Count);
                allShowingInventoryItems.Add(ctrl);
            }
        }
    }

    /// <summary>
    /// Example: index 5 gives column 1 and row 1, so x = PaddingLeft + SpacingX * 1.5 and y =
    /// -PaddingTop - SpacingY * 1.5; the half step centers the item in its cell, and y grows
    /// negative going down.
    /// </summary>
    private Vector2 CalculateItemCtrlLocalPosition(int index)
    {
        int column = index % 4;
        int row = index / 4;
        return new Vector2(inventoryUI.PaddingLeft + inventoryUI.SpacingX * (column + 0.5f), -inventoryUI.PaddingTop - inventoryUI.SpacingY * (row + 0.5f));
    }

    private SingleInventoryItemCtrl GetInventoryItem()
    {
        if (allInventoryItemPools.Count > 0)
        {
            var ctrl = allInventoryItemPools.Dequeue();
            ctrl.gameObject.SetActive(true);
            return ctrl;
        }
        else
        {
            // New instances are parented to itemRoot and join the pool on the next recycle.
            return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("SingleInventoryItemCtrl", "Prefabs/UIPart", itemRoot).GetComponent<SingleInventoryItemCtrl>();
        }
    }

    private void RecycleAllItems()
    {
        if (allShowingInventoryItems.Count > 0)
        {
            for (int i = 0; i < allShowingInventoryItems.Count; i++)
            {
                allShowingInventoryItems[i].gameObject.SetActive(false);
                allInventoryItemPools.Enqueue(allShowingInventoryItems[i]);
            }
            allShowingInventoryItems.Clear();
        }
    }

    private void SwitchHandler(Handler handler)
    {
        // The null check covers the first switch after Show, when no tab is active yet.
        currentHandler?.OnHide();
        currentHandler = handler;
        currentHandler.OnSetThisHandler();
    }

    /// <summary>
    /// Binds one tab button to one product type and loads or clears the grid through the owning
    /// logic.
    /// </summary>
    private class Handler
    {
        private InventoryUI_UILogic logic;
        private ProductType productType;
        private Button btn;

        public Handler(InventoryUI_UILogic logic, ProductType productType, Button btn)
        {
            this.logic = logic;
            this.productType = productType;
            this.btn = btn;
            // The listener is added once, in the constructor, and stays for the handler's
            // lifetime.
            btn.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
            logic.SwitchHandler(this);
            SingletonDontDestroy<SDKManager>.Instance.RabbitOtherWareHouseUIChange(productType.ToString());
        }

        public void OnSetThisHandler()
        {
            // The active tab's button stays non-interactable until OnHide, so the current tab
            // cannot be clicked again and reloaded on top of its own items.
            btn.interactable = false;
            var infos = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetStoreHouseSpecificProductTypeShowToPlayerInfo(productType);
            logic.ShowInventoryItems(infos);
        }

        public void OnHide()
        {
            btn.interactable = true;
            logic.RecycleAllItems();
        }
    }
}
