/*
 * Runs the map editor's decoration panel, where the user selects, drags, nudges, inspects and
 * places decorations through the MapEditor singleton. A small state machine drives mouse input:
 * the panel's Update forwards each frame to the current status, NormalStatus selects and moves the
 * chosen decoration, and AddDecorationStatus places a new one from the clicked list item. The
 * panel shows the selected decoration's fields and refreshes them through MapEditor's decoration
 * events, which it subscribes to only between Show and Hide. Init must run first, since it finds
 * every widget, builds the decoration list and creates both statuses.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MapDecorationPanel : MonoBehaviour
{
    /// <summary>
    /// Base for the panel's input modes; SwitchStatus calls Exit on the old status before Enter on
    /// the new one, and the panel calls Update once per frame on the current one.
    /// </summary>
    private abstract class Status
    {
        #region 私有方法
        /// <summary>
        /// Lets a status switch the panel's mode or read its settings, such as KeyBoradCtrlDelta.
        /// </summary>
        protected MapDecorationPanel parentPanel;
        #endregion
        #region 接口
        public abstract void Enter();
        public abstract void Exit();
        public abstract void Update();

        /// <summary>
        /// Each status belongs to the panel that creates it in Init.
        /// </summary>
        protected Status(MapDecorationPanel parentPanel)
        {
            this.parentPanel = parentPanel;
        }
        #endregion
    }

    /// <summary>
    /// Default mode: a click in the world selects a decoration, dragging moves it, and the arrow
    /// keys nudge it.
    /// </summary>
    private class NormalStatus : Status
    {
        #region 私有字段
        /// <summary>
        /// World-space mouse position from the previous frame of a drag, so each frame moves the
        /// decoration by only the new motion.
        /// </summary>
        private Vector3 preWorldPosRecord;
        /// <summary>
        /// Whether the current press began outside UI; it keeps its value until the next press.
        /// </summary>
        private bool isPressedInWorld;
        #endregion

        #region 构造方法
        public NormalStatus(MapDecorationPanel parentPanel) : base(parentPanel)
        {
        }
        #endregion

        #region 接口方法
        public override void Enter()
        {
        }
        public override void Exit()
        {
        }
        public override void Update()
        {
            // Clicks over UI are ignored so that pressing a panel button never also selects or
            // drags something in the world: only a press made outside UI drags while held.
            if (Input.GetMouseButtonDown(0))
            {
                // Checked only on the frame the button goes down, so a drag that starts in the
                // world is not dropped the moment it passes over a widget.
                isPressedInWorld = !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
            }
            // The press frame selects rather than moves, so a new selection does not jump.
            if (Input.GetMouseButtonDown(0) && isPressedInWorld)
            {
                Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                preWorldPosRecord = worldMousePos;
                Framework.Singleton<MapEditor>.Instance.TryChooseEditDecoration(worldMousePos);
            }
            else if (Input.GetMouseButton(0) && isPressedInWorld && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                Vector3 currentWorldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 worldDelta = currentWorldMousePos - preWorldPosRecord;
                // The y delta is divided by cos 40° × sin 40° ≈ 0.492, about doubling it: a
                // 0.5-unit vertical move becomes about 1.02. MapEditor adds this y to the
                // decoration's WorldPosZ, so vertical mouse motion moves it along the ground's z
                // axis.
                worldDelta.y /= Mathf.Cos(40 * Mathf.Deg2Rad) * Mathf.Sin(40 * Mathf.Deg2Rad);
                Framework.Singleton<MapEditor>.Instance.TryChangeEditDeocrationPosition(worldDelta);
                // Resetting the reference after each move keeps the deltas incremental; without it
                // the drag would add the full offset again every frame.
                preWorldPosRecord = currentWorldMousePos;
            }

            //键盘控制移动
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // The else-if chain applies at most one arrow per frame, each moving by
                // KeyBoradCtrlDelta; as with dragging, Up and Down end up changing WorldPosZ.
                Framework.Singleton<MapEditor>.Instance.TryChangeEditDeocrationPosition(Vector3.left * parentPanel.KeyBoradCtrlDelta);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                Framework.Singleton<MapEditor>.Instance.TryChangeEditDeocrationPosition(Vector3.right * parentPanel.KeyBoradCtrlDelta);
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Framework.Singleton<MapEditor>.Instance.TryChangeEditDeocrationPosition(Vector3.up * parentPanel.KeyBoradCtrlDelta);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                Framework.Singleton<MapEditor>.Instance.TryChangeEditDeocrationPosition(Vector3.down * parentPanel.KeyBoradCtrlDelta);
            }
        }
        #endregion

    }
    /// <summary>
    /// Placement mode, entered by clicking an item in the decoration list; it ends by placing one
    /// decoration and returning to NormalStatus.
    /// </summary>
    private class AddDecorationStatus : Status
    {
        #region 私有字段
        /// <summary>
        /// Must be set before Enter runs, because Enter passes it to the placement hint.
        /// </summary>
        private string addDecoName;
        #endregion

        #region 构造方法
        public AddDecorationStatus(MapDecorationPanel parentPanel) : base(parentPanel)
        {
        }
        #endregion

        #region 接口方法
        public override void Enter()
        {
            // Clearing the selection first means the later clicks act only on the new decoration.
            Framework.Singleton<MapEditor>.Instance.CancelChosenCurrentDecoration();
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.StartDecoPlaceHint(addDecoName);
        }
        public override void Exit()
        {
                        // The hint ends on every exit, whether by placing, by Hide or by another
                        // switch.
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.EndDecoPlaceHint();
        }
        public override void Update()
        {
            // Placement happens on release, and releases over UI are ignored so that clicking the
            // list does not drop a decoration under it.
            if (Input.GetMouseButtonUp(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                Vector3 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Projects the mouse point onto the ground plane (y = 0), moving z by the camera's
                // offset for that height, in the same way MapEditor converts clicks for selection.
                Vector3 groundPos = new Vector3(worldMousePos.x, 0, worldMousePos.z + MapEditorCameraController.GetOffZ(worldMousePos.y));

                Framework.Singleton<MapEditor>.Instance.AddNewDecoration(addDecoName, groundPos);
                // Switching back calls Exit, which removes the placement hint.
                parentPanel.SwitchStatus(parentPanel._normalStatus);
            }
        }
        #endregion

        #region 其他方法
        /// <summary>
        /// Only stores the name; OnClickDecoItem calls it before entering this mode.
        /// </summary>
        public void SetDecorationName(string decorationName)
        {
            this.addDecoName = decorationName;
        }

        /// <summary>
        /// Used while already placing: it changes the name and updates the hint in place, without
        /// re-entering the mode.
        /// </summary>
        public void ChangeDecorationName(string decoratioName)
        {
            this.addDecoName = decoratioName;
                        Framework.Singleton<MapEditorEnvironmentManager>.Instance.ChangePlaceDeco(addDecoName);
        }
        #endregion
    }

    /// <summary>
    /// World units moved by one arrow-key press.
    /// </summary>
    [Header("键盘控制装饰物移动Delta")]
    public float KeyBoradCtrlDelta;


    #region 组件引用
    /// <summary>
    /// 当前选中装饰物的名字
    /// </summary>
    private Text currentChosenDecNameText;
    /// <summary>
    /// 当前选中装饰物的位置信息
    /// </summary>
    private Text currentChosenDecPosText;
    /// <summary>
    /// 当前选中装饰物RegionIndex编辑
    /// </summary>
    private InputField currentRegionIndexInput;
    /// <summary>
    /// 当前选中装饰物是否在unlock时保留
    /// </summary>
    private Toggle keepWhenUnlcokRegionToggle;
    private Toggle isRuinToggle;
    private InputField extraScriptsInput;
    #endregion

    /// <summary>
    /// List-item template cloned once for each decoration sprite; it needs a Button, an Image and a
    /// child Text named DecName.
    /// </summary>
    public GameObject DecImgPrefab;
    #region 私有字段
    /// <summary>
    /// Tracks whether the decoration list is visible, for the open/close button.
    /// </summary>
    private bool isOpen;
    private GameObject decoListPanel;
    private Transform decoItemRoot;

    /// <summary>
    /// Null while the panel is hidden, so the panel's Update then does nothing.
    /// </summary>
    private Status currentStatus;
    private NormalStatus _normalStatus;
    private AddDecorationStatus _addDecorationStatus;
    #endregion

    #region Mono回调
    private void Update()
    {
        currentStatus?.Update();
    }
    #endregion

    #region 接口方法
    /// <summary>
    /// Must be called once before Show, since every widget field and both statuses are set up here.
    /// </summary>
    public void Init()
    {
        currentChosenDecNameText = transform.Find("CurrentChosenDecName").GetComponent<Text>();
        currentChosenDecPosText = transform.Find("CurrentChosenDecPosText").GetComponent<Text>();
        // Each listener is added once here, so calling Init again would register every handler a
        // second time.
        transform.Find("DeleteCurrentBtn").GetComponent<Button>().onClick.AddListener(OnClickDeleteCurrentChoesnDecoration);
        transform.Find("OpenCloseBtn").GetComponent<Button>().onClick.AddListener(OnClickOpenCloseDecoListPanel);
        currentRegionIndexInput = transform.Find("RegionIndexInput").GetComponent<InputField>();
        currentRegionIndexInput.onEndEdit.AddListener(OnRegionIndexInputChanged);
        keepWhenUnlcokRegionToggle = transform.Find("KeepWhenUnlockRegion/Toggle").GetComponent<Toggle>();
        keepWhenUnlcokRegionToggle.onValueChanged.AddListener(OnKeepWhenUnclockRegionToggleChanged);
        isRuinToggle = transform.Find("IsRuin/Toggle").GetComponent<Toggle>();
        isRuinToggle.onValueChanged.AddListener(OnIsRuinValueChanged);
        extraScriptsInput = transform.Find("ExtraScriptsInput").GetComponent<InputField>();
        extraScriptsInput.onEndEdit.AddListener(OnExtraScriptsInputEnd);

        //每个Prefab的加载信息
        InitDecoListPanel();

        _normalStatus = new NormalStatus(this);
        _addDecorationStatus = new AddDecorationStatus(this);
    }

    /// <summary>
    /// Show and Hide must alternate, because each Show adds one handler to each event and each Hide
    /// removes one.
    /// </summary>
    public void Show()
    {
        // Entering NormalStatus first means input is handled from the first frame the panel is
        // active.
        SwitchStatus(_normalStatus);
        gameObject.SetActive(true);
        LoadCurrentDecorationInfo();
        Framework.Singleton<MapEditor>.Instance.EditDecorationChangeEvent += OnEditDecorationChanged;
        Framework.Singleton<MapEditor>.Instance.EditDecorationPosChangeEvent += OnEditDecorationPosChanged;
    }
    public void Hide()
    {
        Framework.Singleton<MapEditor>.Instance.EditDecorationChangeEvent -= OnEditDecorationChanged;
        Framework.Singleton<MapEditor>.Instance.EditDecorationPosChangeEvent -= OnEditDecorationPosChanged;
        HideDecoListPanel();
        gameObject.SetActive(false);
        // Exiting the status ends any placement hint still showing.
        currentStatus?.Exit();
        currentStatus = null;
    }
    #endregion

    #region 绑定回调
    /// <summary>
    /// The widgets stay editable with nothing selected, so these three handlers write only while a
    /// decoration is selected.
    /// </summary>
    private void OnExtraScriptsInputEnd(string value)
    {
        if (Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData != null)
        {
            Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData.ExtraScripts = value;
        }
    }

    private void OnKeepWhenUnclockRegionToggleChanged(bool value)
    {
        if (Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData != null)
        {
            Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData.KeepWhenUnlockRegion = value;
        }
    }

    private void OnIsRuinValueChanged(bool value)
    {
        if (Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData != null)
        {
            Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData.isRuins = value;
        }
    }
    /// <summary>
    /// Text that is not an integer, such as "abc", is not applied; the field goes back to the
    /// selected decoration's RegionIndex, e.g. "3". With nothing selected the bad text stays.
    /// </summary>
    private void OnRegionIndexInputChanged(string value)
    {
        if (int.TryParse(value, out Int32 index))
        {
            // TryChangeDecorationRegionIndex returns false and changes nothing when no decoration
            // is selected.
            Framework.Singleton<MapEditor>.Instance.TryChangeDecorationRegionIndex(index);
        }
        else
        {
            if (Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData != null)
            {
                currentRegionIndexInput.SetTextWithoutNotify(Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData.RegionIndex.ToString());
            }
        }
    }

    /// <summary>
    /// MapEditor raises this on both select and deselect, so the null branch of
    /// LoadCurrentDecorationInfo covers deselection.
    /// </summary>
    private void OnEditDecorationChanged()
    {
        LoadCurrentDecorationInfo();
    }
    /// <summary>
    /// Raised after each drag or key move; only the position label changes, shown with two
    /// decimals.
    /// </summary>
    private void OnEditDecorationPosChanged()
    {
        DecorationData dd = Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData;
        currentChosenDecPosText.text = $"x：{dd.WorldPosX:N2}，y：0，z：{dd.WorldPosZ:N2}";
    }

    private void OnClickOpenCloseDecoListPanel()
    {
        if (isOpen)
        {
            HideDecoListPanel();
        }
        else
        {
            ShowDecoListPanel();
        }
    }

    private void OnClickDeleteCurrentChoesnDecoration()
    {
        Framework.Singleton<MapEditor>.Instance.TryDeleteCurrentChosenDecoration();
    }

    #endregion

    #region 私有方法
    /// <summary>
    /// Every widget is set with the WithoutNotify setters, so filling them in does not call the
    /// handlers that write back into the decoration.
    /// </summary>
    private void LoadCurrentDecorationInfo()
    {
        if (Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData != null)
        {
            DecorationData dd = Framework.Singleton<MapEditor>.Instance.CurrentEditDecorationData;

            currentChosenDecNameText.text = dd.DecorationName;
            currentChosenDecPosText.text = $"x：{dd.WorldPosX}，y：0，z：{dd.WorldPosZ}";

            currentRegionIndexInput.SetTextWithoutNotify(dd.RegionIndex.ToString());

            keepWhenUnlcokRegionToggle.SetIsOnWithoutNotify(dd.KeepWhenUnlockRegion);

            isRuinToggle.SetIsOnWithoutNotify(dd.isRuins);

            extraScriptsInput.SetTextWithoutNotify(dd.ExtraScripts);
        }
        else
        {
            // The Chinese text shown when no decoration is selected.
            currentChosenDecNameText.text = "未选中装饰物";
            currentChosenDecPosText.text = string.Empty;
            currentRegionIndexInput.SetTextWithoutNotify(string.Empty);
            keepWhenUnlcokRegionToggle.SetIsOnWithoutNotify(false);
        }
    }

    /// <summary>
    /// Both the list panel and its content root must exist under this panel at the paths searched.
    /// </summary>
    private void InitDecoListPanel()
    {
        //加载固有信息
        decoListPanel = transform.Find("DecoPanel").gameObject;
        decoItemRoot = transform.Find("DecoPanel/Mask/Content");

        //根据加载的序列动态加载信息
        LoadAllDocoItems();
    }
    private void LoadAllDocoItems()
    {
        // Lists the sprite files straight from the project's Assets folder, then loads each one by
        // name through Resources.
        DirectoryInfo decoDrInfo = new DirectoryInfo(Path.Combine(Application.dataPath, "Resources/Sprites/Decoration"));
        FileInfo[] decoPaths = decoDrInfo.GetFiles();
        for (int i = 0; i < decoPaths.Length; i++)
        {
            //格式错误
            if (decoPaths[i].Name.EndsWith(".meta"))
            {
                // Skips the editor's .meta companion files so that each sprite yields one item.
                continue;
            }

            // The name is the text before the first dot, e.g. "tree.png" gives "tree", which is
            // the path Resources.Load takes without an extension.
            string decoName = decoPaths[i].Name.Split('.')[0];
            GameObject obj = GameObject.Instantiate(DecImgPrefab, decoItemRoot);
            obj.name = decoName;
            // decoName is declared inside the loop, so each lambda keeps its own item's name.
            obj.GetComponent<Button>().onClick.AddListener(() => { OnClickDecoItem(decoName); });
            obj.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Decoration/" + decoName);
            obj.transform.Find("DecName").GetComponent<Text>().text = decoName;
        }
    }

    private void ShowDecoListPanel()
    {
        isOpen = true;
        decoListPanel.SetActive(true);
    }
    private void HideDecoListPanel()
    {
        isOpen = false;
        decoListPanel.SetActive(false);
    }

    /// <summary>
    /// Clicking an item when not placing starts placement; clicking another while placing swaps the
    /// decoration being placed.
    /// </summary>
    private void OnClickDecoItem(string decoName)
    {
        if (currentStatus != _addDecorationStatus)
        {
            _addDecorationStatus.SetDecorationName(decoName);
            SwitchStatus(_addDecorationStatus);
        }
        else
        {
            _addDecorationStatus.ChangeDecorationName(decoName);
        }
    }

    /// <summary>
    /// A null status is allowed on both sides, because Hide leaves currentStatus null.
    /// </summary>
    private void SwitchStatus(Status status)
    {
        currentStatus?.Exit();
        currentStatus = status;
        currentStatus?.Enter();
    }
    #endregion


}
