/*
 * Wires five map-editing modes to their buttons and panels and keeps at most one mode active at a
 * time. Awake creates one Handler per mode. Each handler's constructor initialises its panel and
 * subscribes to its button. A click goes to SwitchHandler, which exits the previous handler
 * (re-enabling its button and hiding its panel) before entering the new one (disabling its button
 * and showing its panel). The handlers are not kept in fields; the onClick listeners are what keep
 * them reachable. The save button forwards directly to the MapEditor singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorUI : MonoBehaviour
{
    /// <summary>
    /// Stays null until the first mode button is clicked, so no panel is shown by this class before
    /// then.
    /// </summary>
    private Handler currentHandler = null; 

    /// <summary>
    /// Every child path named here must exist with the matching component. Transform.Find returns
    /// null for a missing child, and the GetComponent call on it then throws, which stops the rest
    /// of Awake, including the save button binding.
    /// </summary>
    private void Awake()
    {
        //Init
        new MapAttrHander(this, transform.Find("EditMapAttr").GetComponent<Button>(), transform.Find("MapAttrPanel").GetComponent<MapAttrPanel>());
        new MapBlockAttrHandler(this, transform.Find("EditMapBlock").GetComponent<Button>(), transform.Find("MapBlockAttrPanel").GetComponent<MapBlockAttrPanel>());
        new MapDecorationHandler(this, transform.Find("EditDecorator").GetComponent<Button>(), transform.Find("MapDecorationPanel").GetComponent<MapDecorationPanel>());
        new MapRegionHandler(this, transform.Find("EditRegion").GetComponent<Button>(), transform.Find("MapRegionPanel").GetComponent<MapRegionPanel>());
        new MapBlockRegionHandler(this, transform.Find("EditRegionBlock").GetComponent<Button>(), transform.Find("MapRegionBlockPanel").GetComponent<MapEditorBlockRegionPanel>());
        
        //事件绑定
        transform.Find("SaveDataBtn").GetComponent<Button>().onClick.AddListener(OnClickSaveBtn);
    }

    private void OnClickSaveBtn()
    {
        // Saving does not depend on which handler is current; it goes straight to the MapEditor
        // singleton.
        Framework.Singleton<MapEditor>.Instance.SaveData();
    }
    
    /// <summary>
    /// 统一切换按钮点击后要做的事情
    /// </summary>
    /// <param name="handler"></param>
    private void SwitchHandler(Handler handler)
    {
        // The null-conditional covers the very first switch, when no handler is active yet.
        // Exiting first means the old panel is hidden before the new one is shown.
        currentHandler?.Exit();
        currentHandler = handler;
        // The new handler disables its own button here, so the active mode cannot be clicked again
        // until another mode replaces it.
        currentHandler.OnSetThisHandler();
    }

    /// <summary>
    /// Pairs one mode button with one panel. The subclasses supply only what showing and hiding
    /// their panel means.
    /// </summary>
    private abstract class Handler
    {
        protected MapEditorUI parentUI;
        protected Button btn;

        public Handler(MapEditorUI parentUI, Button btn)
        {
            this.parentUI = parentUI;
            this.btn = btn;
            // The delegate stored on the button holds a reference to this handler, which is what
            // keeps the otherwise unreferenced instance alive.
            btn.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            this.parentUI.SwitchHandler(this);
        }

        public void OnSetThisHandler()
        {
            // Greying out the active mode's button marks it as selected and prevents SwitchHandler
            // from exiting and re-entering the same handler.
            btn.interactable = false;
            OnShow();
        }

        public void Exit()
        {
            // Re-enabling the button lets this mode be chosen again after another mode takes over.
            btn.interactable = true;
            OnHide();
        }
        protected abstract void OnShow();
        protected abstract void OnHide();
    }

    private class MapAttrHander : Handler {
        private MapAttrPanel _mapAttrPanel;
        public MapAttrHander(MapEditorUI parentUI, Button btn, MapAttrPanel mapAttrPanel) : base(parentUI, btn)
        {
            _mapAttrPanel = mapAttrPanel;
            // Init runs once, at construction during Awake, before any Show or Hide call.
            _mapAttrPanel.Init();
        }

        protected override void OnShow()
        {
            _mapAttrPanel.Show();
        }

        protected override void OnHide()
        {
            _mapAttrPanel.Hide();
        }
    }

    private class MapBlockAttrHandler : Handler
    {
        private MapBlockAttrPanel _mapBlockAttrPanel;

        public MapBlockAttrHandler(MapEditorUI parentUI, Button btn, MapBlockAttrPanel mapBlockAttrPanel) : base(parentUI, btn)
        {
            _mapBlockAttrPanel = mapBlockAttrPanel;
            _mapBlockAttrPanel.Init();
        }

        protected override void OnShow()
        {
            // This is the only mode that also changes scene state outside its panel. It turns the
            // block hints on for as long as the mode is active.
            _mapBlockAttrPanel.Show();
            // 显示方块提示信息
            Framework.Singleton<MapEditorEnvironmentManager>.Instance.ShowAllBlockHint();
        }

        protected override void OnHide()
        {
            // The hints are turned off here, so switching to any other mode removes them again.
            _mapBlockAttrPanel.Hide();
            // 隐藏方块提示信息
            Framework.Singleton<MapEditorEnvironmentManager>.Instance.HideAllBlockHint();
        }
    }

    private class MapDecorationHandler : Handler
    {
        private MapDecorationPanel _mapDecorationPanel;
        public MapDecorationHandler(MapEditorUI parentUI, Button btn, MapDecorationPanel mapDecorationPanel) : base(parentUI, btn)
        {
            _mapDecorationPanel = mapDecorationPanel;
            _mapDecorationPanel.Init();
        }

        protected override void OnShow()
        {
            _mapDecorationPanel.Show();
        }

        protected override void OnHide()
        {
            _mapDecorationPanel.Hide();
        }
    }

    private class MapRegionHandler : Handler
    {
        private MapRegionPanel _mapRegionPanel;
        public MapRegionHandler(MapEditorUI parentUI, Button btn, MapRegionPanel mapRegionPanel) : base(parentUI, btn)
        {
            _mapRegionPanel = mapRegionPanel;
            _mapRegionPanel.Init();
        }

        protected override void OnShow()
        {
            _mapRegionPanel.Show();
        }

        protected override void OnHide()
        {
            _mapRegionPanel.Hide();
        }
    }
    
    private class MapBlockRegionHandler : Handler
    {
        private MapEditorBlockRegionPanel _blockRegionPanel;
        public MapBlockRegionHandler(MapEditorUI parentUI, Button btn, MapEditorBlockRegionPanel blockRegionPanel) : base(parentUI, btn)
        {
            _blockRegionPanel = blockRegionPanel;
            _blockRegionPanel.Init();
        }

        protected override void OnShow()
        {
            _blockRegionPanel.Show();
        }

        protected override void OnHide()
        {
            _blockRegionPanel.Hide();
        }
    }
}
