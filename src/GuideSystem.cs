/*
 * Runs the first-play tutorial as a queue of GuideStep objects, each started by coroutine on the
 * Framework.Game instance; a step calls its own EndGuide when finished, which starts the next
 * queued step. StartGuideOnStart builds the opening stage, which leaves the queue empty when it
 * drains. OnBuildingStartConstruct, subscribed to BuildSystem while the guide runs, appends later
 * stages once certain building codes start construction and restarts the chain. Steps share the
 * outer instance for buildFixedRefPos, ClearRuinEvent and the queue. The final EndGuideStep saves
 * the game, pauses this system and unsubscribes from BuildSystem.
 */
using Framework;
using Framework.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideSystem : SystemBase
{
    /// <summary>
    /// Identifies this system to the framework; EndGuide passes the same flag to PauseSystem to
    /// stop itself.
    /// </summary>
    public override SystemFlag SystemFlag => SystemFlag.Guide;

    /// <summary>
    /// False when the tutorial was already finished at construction, after EndGuide, or after the
    /// system stops; StartGuideOnStart and OnStartSystem branch on it.
    /// </summary>
    public bool isSystemRunning { get;private set; }

    /// <summary>
    /// Set by ClickBuildBtnStep to the step's target grid position and set to (-1, -1) once the
    /// mission reward step ends; before any build step it holds the Vector2Int default (0, 0).
    /// </summary>
    public Vector2Int buildFixedRefPos { get;private set; }

    /// <summary>
    /// Raised only by ClearRuinStep, with no arguments; listeners do the actual clearing while the
    /// step waits a fixed 2 seconds.
    /// </summary>
    public event Action ClearRuinEvent;

    /// <summary>
    /// Pending steps in run order. It stays null until StartGuideOnStart takes its running branch,
    /// so building-start events must not reach OnBuildingStartConstruct before then.
    /// </summary>
    Queue<GuideStep> allSteps;

    /// <summary>
    /// isOver true means the tutorial is already done, so the system starts in the not-running
    /// state and never subscribes to building events.
    /// </summary>
    public GuideSystem(bool isOver)
    {
        isSystemRunning = !isOver;
    }

    /// <summary>
    /// Nothing happens per frame; all progress is driven by step coroutines, UI callbacks and
    /// BuildSystem events.
    /// </summary>
    protected override void OnUpdate(float deltaTime) { }

    protected override void OnStartSystem()
    {
        // The subscription is made only while running; EndGuide removes it when the last step
        // finishes.
        if (isSystemRunning)
            SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).OnBuildingStartConstructEvent += OnBuildingStartConstruct;
    }

    /// <summary>
    /// Hides both tutorial views by name and clears the running flag, but leaves the queue and the
    /// BuildSystem subscription as they are.
    /// </summary>
    protected override void OnStopSystem()
    {
        SingletonDontDestroy<UIManager>.Instance.HideView("GuideDialogueUI");
        SingletonDontDestroy<UIManager>.Instance.HideView("GuideClickHintUI");
        isSystemRunning = false;
    }

    /// <summary>
    /// Set once construction of "F002" starts; together with isMillConstruct it gates the layout
    /// stage.
    /// </summary>
    bool isWheatFiledConstruct;

    bool isMillConstruct;

    /// <summary>
    /// Latches after the layout stage has been queued so that stage is appended at most once.
    /// </summary>
    bool isLayoutBtnShow;

    bool isSpeedUpStageQueued;

    /// <summary>
    /// Each call records which of the two gating codes has started, queues the layout stage once
    /// both are seen in either order, and queues the long final stage the first time "F103" starts.
    /// Example: "F100" arrives first and sets only isMillConstruct, so nothing is queued; a later
    /// "F002" sets the other flag and queues three steps. Any further "F002" or "F100" events
    /// change nothing.
    /// </summary>
    private void OnBuildingStartConstruct(string buildingCode)
    {
        if (buildingCode == "F002")
        {
            isWheatFiledConstruct = true;
        }
        else if (buildingCode == "F100")
        {
            isMillConstruct = true;
        }

        if (!isLayoutBtnShow && isWheatFiledConstruct && isMillConstruct)
        {
            isLayoutBtnShow = true;
            // ForceGetView is used here rather than GetView, presumably so the bottom UI exists
            // even if not currently shown, before its hidden layout button is revealed.
            SingletonDontDestroy<UIManager>.Instance.ForceGetView<MainBottomUI>(nameof(MainBottomUI)).ShowLayoutBtn();
            // Queued before DataReturnStep 5, so the step number is sent only after the player
            // closes this dialogue.
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_9"));
            allSteps.Enqueue(new DataReturnStep(this, 5));
            allSteps.Enqueue(new GuideHintRaycastStep(this, false));
            // Restarts the chain, which stopped when the opening stage left the queue empty.
            StartNextGuideStep();
        }

        // Appends the speed-up, upgrade and ending stage once. isSpeedUpStageQueued stops a second
        // construction start of "F103" from enqueuing the whole stage again.
        if (buildingCode == "F103" && !isSpeedUpStageQueued)
        {
            isSpeedUpStageQueued = true;
            // Continues the DataReturnStep numbering after 5 from the layout stage; the numbers 0
            // to 8 are sent in order across all three stages.
            allSteps.Enqueue(new DataReturnStep(this, 6));
            // Re-enables raycasts on the click-hint view, which the previous stages left disabled,
            // before the guided clicks that follow.
            allSteps.Enqueue(new GuideHintRaycastStep(this, true));
            allSteps.Enqueue(new PauseSystemStep(this,SystemFlag.Build));//暂停建造系统
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_10"));
            // The same building code is used to find the build-time UI whose button is highlighted
            // and clicked.
            allSteps.Enqueue(new ClickSpeedUpBtnStep(this, "F103"));
            allSteps.Enqueue(new ConfirmClickSpeedUpBtnStep(this));

            allSteps.Enqueue(new ResumeSystemStep(this, SystemFlag.Build));//恢复建造系统
            // Waits for FarmLevelUpUI to appear and then for its hint-hide event, so the following
            // dialogue comes after that view's own hint.
            allSteps.Enqueue(new WaitFarmLevelUpHintHideStep(this));

            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_11"));
            allSteps.Enqueue(new DataReturnStep(this, 7));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_12"));
            allSteps.Enqueue(new ShowFormulaUpgradeStep(this));
            allSteps.Enqueue(new ClickFormulaUpgradeBtnStep(this, 0.8f));
            allSteps.Enqueue(new ClickRecommendBtnStep(this, 0.5f));
            allSteps.Enqueue(new HideUpgradeFormulaUIStep(this, 0.8f));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_13"));
            allSteps.Enqueue(new DataReturnStep(this, 8));

            // Must be the last step queued: it ends the whole guide, after which
            // StartNextGuideStep finds nothing left to run.
            allSteps.Enqueue(new EndGuideStep(this, 0.1f));
            StartNextGuideStep();
        }
    }

    /// <summary>
    /// Reached only through EndGuideStep. It saves, restarts the save counter that
    /// StartGuideOnStart paused, clears the running flag, pauses this system, hides the click-hint
    /// view and detaches from BuildSystem, so no later construction event can queue more steps.
    /// </summary>
    private void EndGuide()
    {
        Debug.Log("新手指引结束！");
        // The save happens before the running flag is cleared and the system paused.
        GameSave.SaveGame();
        Singleton<SaveCounter>.Instance.ResumeCounter();
        isSystemRunning = false;
        SingletonDontDestroy<global::Framework.Core.CALRENOFrame>.Instance.System.PauseSystem(SystemFlag.Guide);
        SingletonDontDestroy<UIManager>.Instance.HideView("GuideClickHintUI");
        // Uses the same BuildSystem lookup as OnStartSystem so the handler added there is the one
        // removed.
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).OnBuildingStartConstructEvent -= OnBuildingStartConstruct;
    }

    /// <summary>
    /// Entry point for the tutorial. When not running it only shows FarmFlowChartUI on the
    /// "GuideHint" layer; otherwise it prepares mission 0, the camera, the click-hint view and the
    /// save counter, then fills a fresh queue with the 31-step opening stage and starts the first
    /// step.
    /// </summary>
    public void StartGuideOnStart()
    {
        if (!isSystemRunning)
        {
            SingletonDontDestroy<UIManager>.Instance.ShowView<FarmFlowChartUI>("FarmFlowChartUI", "GuideHint");
        }
        else
        {
            // Mission 0 is started here so that ClickGainMissionRewardStep near the end of this
            // stage has a reward button to point at.
            SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(SystemFlag.Mission).TryStartMission(0);
            SingletonDontDestroy<CameraController>.Instance.SetCameraMinSize();
            // Jumps the view to grid (10, 8) with no motion; the first CameraMoveStep then pans
            // horizontally to (16, 8) over 3 seconds.
            SingletonDontDestroy<CameraController>.Instance.FocusTargetPositionWithoutMove(EnvironmentManager.RefPosToWorldPosition(new Vector2Int(10, 8)));
            // The click-hint view must be shown before any step calls GetView on it for regions,
            // hints or raycast settings.
            SingletonDontDestroy<UIManager>.Instance.ShowView<GuideClickHintUI>("GuideClickHintUI", "GuideHint");
            // Kept paused for the whole tutorial; EndGuide resumes it.
            Singleton<SaveCounter>.Instance.PauseCouter();
            isSystemRunning = true;
            // 40 is only the initial capacity; the opening stage queues 31 steps and the queue
            // grows if later stages push it past that.
            allSteps = new Queue<GuideStep>(40);
            allSteps.Enqueue(new CameraMoveStep(this, new Vector2Int(16, 8), 3));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_1"));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_2"));
            // Raises ClearRuinEvent and holds the chain for 2 seconds before the dialogue and data
            // step that follow.
            allSteps.Enqueue(new ClearRuinStep(this));
            allSteps.Enqueue(new DataReturnStep(this, 0));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_3"));
            allSteps.Enqueue(new ShowMainBottomUIStep(this));

            // First guided build: open the build menu after 0.5 s, pick "F206" targeted at (17,
            // 9), confirm placement, then a dialogue before the product grant.
            allSteps.Enqueue(new ClickCreateBuildingBtnStep(this, BuildingType.FunctionalFacility, 0.5f));
            allSteps.Enqueue(new ClickBuildBtnStep(this, "F206", new Vector2Int(17, 9)));
            allSteps.Enqueue(new ClickConfirmBtnStep(this));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_4"));
            // Grants the product before DataReturnStep 1, so the grant happens once the dialogue
            // before it closes.
            allSteps.Enqueue(new GetProductStep(this, "I006", 10));
            allSteps.Enqueue(new DataReturnStep(this, 1));

            // This dialogue appears 3 seconds after the previous data step, giving time after the
            // product grant.
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_5", 3));
            allSteps.Enqueue(new ClickCreateBuildingBtnStep(this, BuildingType.FunctionalFacility));
            allSteps.Enqueue(new ClickBuildBtnStep(this, "F201", new Vector2Int(13, 6)));
            allSteps.Enqueue(new ClickConfirmBtnStep(this));

            allSteps.Enqueue(new ShowMainTopUIStep(this));
            // Changes camera size to 12 over 0.5 s; the step waits the same 0.5 s before ending.
            allSteps.Enqueue(new CameraSizeChangeStep(this, 12, 0.5f));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_6"));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_7"));
            allSteps.Enqueue(new DataReturnStep(this, 2));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_8"));
            allSteps.Enqueue(new DataReturnStep(this, 3));

            allSteps.Enqueue(new ShowFlowChartStep(this));
            allSteps.Enqueue(new DialogueGuideStep(this, "GUIDETIPS_14"));
            allSteps.Enqueue(new DataReturnStep(this, 4));

            allSteps.Enqueue(new ShowMissionBtnStep(this));
            allSteps.Enqueue(new ClickMissionBtnStep(this));
            allSteps.Enqueue(new ClickGainMissionRewardStep(this, 0.1f));


            // Last step of this stage: it turns click-hint raycasts off and leaves the queue
            // empty, so the guide idles until OnBuildingStartConstruct appends more.
            allSteps.Enqueue(new GuideHintRaycastStep(this, false));
            StartNextGuideStep();
        }
    }

    /// <summary>
    /// Starts at most one step; an empty queue simply ends the chain until something is enqueued
    /// and this is called again.
    /// </summary>
    private void StartNextGuideStep()
    {
        // Unity runs a coroutine up to its first yield inside StartCoroutine, so a zero-wait step
        // that finishes at once starts the next step within this same call.
        if (allSteps.Count > 0)
            SingletonDontDestroy<Framework.Game>.Instance.StartCoroutine(allSteps.Dequeue().StartGuide());
    }

    /// <summary>
    /// Base for every tutorial step. A step runs after an optional delay and must call EndGuide
    /// exactly when it is done; that call runs the subclass cleanup and then starts the next queued
    /// step through the outer system.
    /// </summary>
    abstract class GuideStep
    {
        /// <summary>
        /// The owning guide system, used to reach its queue, shared properties and private
        /// EndGuide.
        /// </summary>
        protected GuideSystem _guideSystem;

        /// <summary>
        /// Delay before OnStartGuide; zero or negative values skip the wait entirely.
        /// </summary>
        float waitSeconds;

        protected GuideStep(GuideSystem guideSystem, float waitSeconds)
        {
            _guideSystem = guideSystem;
            this.waitSeconds = waitSeconds;
        }

        /// <summary>
        /// Coroutine started by StartNextGuideStep: waits waitSeconds if positive, then runs the
        /// step's start logic.
        /// </summary>
        public IEnumerator StartGuide()
        {
            if (waitSeconds > 0.0f)
                yield return new UnityEngine.WaitForSeconds(waitSeconds);

            OnStartGuide();
        }

        protected virtual void OnStartGuide() { }
        protected virtual void OnEndGuide() { }

        /// <summary>
        /// OnEndGuide runs before the next step starts, so a step's cleanup, such as re-enabling
        /// raycasts, is applied first and can be overridden by the next step.
        /// </summary>
        protected void EndGuide()
        {
            OnEndGuide();
            _guideSystem.StartNextGuideStep();
        }
    }

    /// <summary>
    /// Passes a fixed step number to SDKManager.RabbitGuideStep and ends at once, with no delay.
    /// </summary>
    class DataReturnStep : GuideStep
    {
        int step;

        public DataReturnStep(GuideSystem guideSystem, int step) : base(guideSystem, 0)
        {
            this.step = step;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<SDKManager>.Instance.RabbitGuideStep(step);
            EndGuide();
        }
    }

    /// <summary>
    /// Pauses the given framework system after a fixed 0.1 s wait and ends immediately;
    /// ResumeSystemStep undoes it.
    /// </summary>
    class PauseSystemStep : GuideStep
    {
        SystemFlag _systemFlag;
        public PauseSystemStep(GuideSystem guideSystem, SystemFlag systemFlag) : base(guideSystem, 0.1f)
        {
            _systemFlag = systemFlag;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<global::Framework.Core.CALRENOFrame>.Instance.System.PauseSystem(_systemFlag);
            EndGuide();
        }
    }

    /// <summary>
    /// Resumes the given framework system with no delay and ends immediately.
    /// </summary>
    class ResumeSystemStep : GuideStep
    {
        SystemFlag _systemFlag;
        public ResumeSystemStep(GuideSystem guideSystem, SystemFlag systemFlag) : base(guideSystem, 0)
        {
            _systemFlag = systemFlag;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<global::Framework.Core.CALRENOFrame>.Instance.System.ResumeSystem(_systemFlag);
            EndGuide();
        }
    }

    /// <summary>
    /// Final step: shuts the guide down, then through its own EndGuide replenishes mission 0 before
    /// trying to start a next step from a queue that is empty by then.
    /// </summary>
    class EndGuideStep : GuideStep
    {
        public EndGuideStep(GuideSystem guideSystem, float waitSeconds) : base(guideSystem, waitSeconds)
        {
        }

        protected override void OnStartGuide()
        {
            // The outer EndGuide is called first, so the game is saved and the system paused
            // before TryReplenishMission(0) runs in OnEndGuide.
            _guideSystem.EndGuide();
            EndGuide();
        }

        protected override void OnEndGuide()
        {
            SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MissionSystem>(SystemFlag.Mission).TryReplenishMission(0);
        }
    }

    /// <summary>
    /// Passes a product code and amount to PlayerSystem.RabbitPutProductToStoreHouseShelf, then
    /// ends at once.
    /// </summary>
    class GetProductStep : GuideStep
    {
        string productCode;

        int value;

        public GetProductStep(GuideSystem guideSystem, string productCode, int value) : base(guideSystem, 0)
        {
            this.productCode = productCode;
            this.value = value;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).RabbitPutProductToStoreHouseShelf(productCode, value);
            EndGuide();
        }
    }

    /// <summary>
    /// Shows MainBottomUI on the "Background" layer with its mission, layout and formula upgrade
    /// buttons hidden; later steps and the layout stage reveal each of these in turn.
    /// </summary>
    class ShowMainBottomUIStep : GuideStep
    {
        public ShowMainBottomUIStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            var bottomUI =  SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>(nameof(MainBottomUI), "Background");
            bottomUI.HideMissionBtn();
            bottomUI.HideLayoutBtn();
            bottomUI.HideFormulaUpgradeBtn();
            EndGuide();
        }
    }

    /// <summary>
    /// Shows MainTopUI on the "Tips" layer and ends at once.
    /// </summary>
    class ShowMainTopUIStep : GuideStep
    {
        public ShowMainTopUIStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.ShowView<MainTopUI>(nameof(MainTopUI), "Tips");
            EndGuide();
        }
    }

    /// <summary>
    /// Reveals the formula upgrade button hidden by ShowMainBottomUIStep, just before
    /// ClickFormulaUpgradeBtnStep points at it.
    /// </summary>
    class ShowFormulaUpgradeStep : GuideStep
    {
        public ShowFormulaUpgradeStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .ShowFormulaUpgradeBtn();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on the formula upgrade button. Like the other click steps, it registers a
    /// screen rectangle on GuideClickHintUI whose callback forwards the pointer event to the real
    /// button, shows a pointer hint and a mask over that rectangle, and ends only when the region
    /// is clicked.
    /// </summary>
    class ClickFormulaUpgradeBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ClickFormulaUpgradeBtnStep(GuideSystem guideSystem, float waitSeconds) : base(guideSystem, waitSeconds)
        {
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetFormulaUpgradeBtn();
            var rectT = btn.GetComponent<RectTransform>();
            // The button's world position is projected through the main camera to get the
            // rectangle's screen position; the button's sizeDelta gives its size.
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickFormulaUpgradeBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        /// <summary>
        /// Forwards the event to the real button first, then removes the region and both hints
        /// before ending, so the next step starts with a clear overlay.
        /// </summary>
        void OnClickFormulaUpgradeBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetFormulaUpgradeBtn().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on FormulaUpgradeUI's recommend button, using the same region, hint and mask
    /// setup as the other click steps.
    /// </summary>
    class ClickRecommendBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ClickRecommendBtnStep(GuideSystem guideSystem, float waitSeconds = 0) : base(guideSystem, waitSeconds)
        {
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<FormulaUpgradeUI>(nameof(FormulaUpgradeUI))
                .GetRecommendBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickRecommendBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        private void OnClickRecommendBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // This button is driven through a pointer down followed by a pointer up instead of a
            // single click call.
            SingletonDontDestroy<UIManager>.Instance.GetView<FormulaUpgradeUI>(nameof(FormulaUpgradeUI))
                .GetRecommendBtn().OnPointerDown(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<FormulaUpgradeUI>(nameof(FormulaUpgradeUI))
                .GetRecommendBtn().OnPointerUp(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Hides FormulaUpgradeUI and re-shows MainBottomUI on the "Background" layer, then ends after
    /// its delay.
    /// </summary>
    class HideUpgradeFormulaUIStep : GuideStep
    {
        public HideUpgradeFormulaUIStep(GuideSystem guideSystem, float waitSeconds) : base(guideSystem, waitSeconds)
        {
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.HideView("FormulaUpgradeUI");
            SingletonDontDestroy<UIManager>.Instance.ShowView<MainBottomUI>(nameof(MainBottomUI), "Background");
            EndGuide();
        }
    }

    /// <summary>
    /// Reveals the mission button hidden by ShowMainBottomUIStep so the next step can highlight it.
    /// </summary>
    class ShowMissionBtnStep : GuideStep
    {
        public ShowMissionBtnStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .ShowMissionBtn();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on the bottom bar's mission button; the forwarded click comes before the next
    /// step reads MissionUI's reward button.
    /// </summary>
    class ClickMissionBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ClickMissionBtnStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetMissionBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickMissionBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        void OnClickMissionBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetMissionBtn().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on MissionUI's reward button, the last click of the opening stage.
    /// </summary>
    class ClickGainMissionRewardStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ClickGainMissionRewardStep(GuideSystem guideSystem, float waitSeconds = 0) : base(guideSystem, waitSeconds)
        {
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<MissionUI>(nameof(MissionUI))
                .GetMissionGainRewardBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickGainRewardBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        void OnClickGainRewardBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MissionUI>(nameof(MissionUI))
                .GetMissionGainRewardBtn().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }

        /// <summary>
        /// Runs before the next step starts and resets buildFixedRefPos to (-1, -1), clearing the
        /// position left by the last ClickBuildBtnStep.
        /// </summary>
        protected override void OnEndGuide()
        {
            _guideSystem.buildFixedRefPos = new Vector2Int(-1, -1);
        }
    }

    /// <summary>
    /// Pans the camera horizontally to the world x of a grid position over a duration, and ends
    /// after waiting that same duration.
    /// </summary>
    class CameraMoveStep : GuideStep
    {
        Vector2Int endRefPos;

        float duration;

        public CameraMoveStep(GuideSystem guideSystem, Vector2Int endRefPos, float duration):base(guideSystem,0)
        {
            this.endRefPos = endRefPos;
            this.duration = duration;
        }

        protected override void OnStartGuide()
        {
            // Only the x coordinate of the converted world position is used; the y of the grid
            // position has no effect.
            SingletonDontDestroy<CameraController>.Instance.MoveCameraX(EnvironmentManager.RefPosToWorldPosition(endRefPos).x, duration);
            SingletonDontDestroy<Framework.Game>.Instance.StartCoroutine(Counter_IE());
        }

        /// <summary>
        /// Time-based wait: the step ends after duration seconds whether or not the camera move has
        /// finished.
        /// </summary>
        IEnumerator Counter_IE()
        {
            yield return new UnityEngine.WaitForSeconds(duration);
            EndGuide();
        }
    }

    /// <summary>
    /// Changes camera size for the guide over a duration and ends after waiting that duration.
    /// </summary>
    class CameraSizeChangeStep : GuideStep
    {
        float cameraSize;

        float duration;
        public CameraSizeChangeStep(GuideSystem guideSystem, float cameraSize, float duration) : base(guideSystem, 0)
        {
            this.cameraSize = cameraSize;
            this.duration = duration;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<CameraController>.Instance.CameraSizeChangeForGuide(cameraSize, duration);
            SingletonDontDestroy<Framework.Game>.Instance.StartCoroutine(Wait_IE());
        }

        IEnumerator Wait_IE()
        {
            yield return new UnityEngine.WaitForSeconds(duration);
            EndGuide();
        }
    }

    /// <summary>
    /// Raises ClearRuinEvent and ends after a fixed 2-second wait that does not depend on what the
    /// listeners do.
    /// </summary>
    class ClearRuinStep : GuideStep
    {
        public ClearRuinStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            // With no subscribers nothing is raised, but the step still waits and ends.
            _guideSystem.ClearRuinEvent?.Invoke();
            SingletonDontDestroy<Framework.Game>.Instance.StartCoroutine(ClearRuin_IE());
        }

        IEnumerator ClearRuin_IE()
        {
            yield return new UnityEngine.WaitForSeconds(2f);
            EndGuide();
        }
    }

    /// <summary>
    /// Sets raycasts on the click-hint view to the given state and ends at once; stages use it to
    /// leave the overlay off while idle and on before guided clicks.
    /// </summary>
    class GuideHintRaycastStep : GuideStep
    {
        bool isActive;
        public GuideHintRaycastStep(GuideSystem guideSystem, bool isActive) : base(guideSystem, 0)
        {
            this.isActive = isActive;
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI)).SetRaycastActive(isActive);
            EndGuide();
        }
    }

    /// <summary>
    /// Shows a dialogue by key and ends when GuideDialogueUI invokes the EndGuide callback handed
    /// to LoadHint.
    /// </summary>
    class DialogueGuideStep : GuideStep
    {
        string dialogueKey;

        public DialogueGuideStep(GuideSystem guideSystem, string dialogueKey, float waitSeconds = 0) : base(guideSystem, waitSeconds)
        {
            this.dialogueKey = dialogueKey;
        }

        protected override void OnStartGuide()
        {
            // Click-hint raycasts are disabled while the dialogue is open; OnEndGuide turns them
            // back on before the next step starts.
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .SetRaycastActive(false);
            // EndGuide is passed as the completion callback, so the chain waits on the dialogue UI
            // rather than on a timer.
            SingletonDontDestroy<UIManager>.Instance.ShowView<GuideDialogueUI>(nameof(GuideDialogueUI), "GuideHint").LoadHint(dialogueKey, EndGuide);
        }

        /// <summary>
        /// Always re-enables raycasts, even when the next step is a GuideHintRaycastStep that turns
        /// them off again.
        /// </summary>
        protected override void OnEndGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .SetRaycastActive(true);
        }
    }

    /// <summary>
    /// Guided click on the bottom bar's create-building button; after the click it sets the
    /// building type shown in CreateBuildingUI.
    /// </summary>
    class ClickCreateBuildingBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        BuildingType _buildingType;

        public ClickCreateBuildingBtnStep(GuideSystem guideSystem, BuildingType buildingType, float waitSeconds = 0) : base(guideSystem, waitSeconds)
        {
            _buildingType = buildingType;
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetCreateBuildingBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickCreateBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        private void OnClickCreateBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<MainBottomUI>(nameof(MainBottomUI))
                .GetCreateBuildingBtn().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            // CreateBuildingUI is fetched only after the click is forwarded and the overlay
            // cleared, then given the step's building type.
            SingletonDontDestroy<UIManager>.Instance.GetView<Framework.CreateBuildingUI>(nameof(Framework.CreateBuildingUI))
                .SetBuildingType(_buildingType);
            EndGuide();
        }
    }

    /// <summary>
    /// Guided selection of one building in CreateBuildingUI. Before highlighting, it publishes the
    /// target grid position through buildFixedRefPos; after the click it focuses the camera on that
    /// position using the building's PlaceData.
    /// </summary>
    class ClickBuildBtnStep : GuideStep
    {
        Vector2Int refPos;

        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        string buildingCode;

        public ClickBuildBtnStep(GuideSystem guideSystem, string buildingCode, Vector2Int refPos) : base(guideSystem, 0.5f)
        {
            this.refPos = refPos;
            this.buildingCode = buildingCode;
        }

        protected override void OnStartGuide()
        {
            // Set before the button is highlighted and left in place after the step ends; the
            // mission reward step later resets it.
            _guideSystem.buildFixedRefPos = refPos;
            var btn = SingletonDontDestroy<UIManager>.Instance
                .GetView<Framework.CreateBuildingUI>(nameof(Framework.CreateBuildingUI)).GetBuildBtn(buildingCode);
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickBuildBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        private void OnClickBuildBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The click is forwarded through the button's ClickCheck component rather than called
            // on the button directly.
            SingletonDontDestroy<UIManager>.Instance.GetView<Framework.CreateBuildingUI>(nameof(Framework.CreateBuildingUI)).GetBuildBtn(buildingCode).GetComponent<ClickCheck>()
                .OnPointerClick(eventData);
            BuildingData buildingData = DataManager.Instance.GetBuildingData(buildingCode);
            // The focus uses the same refPos stored in buildFixedRefPos together with PlaceData
            // from DataManager for this building code.
            SingletonDontDestroy<CameraController>.Instance.FocusRefPos(refPos, buildingData.PlaceData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            // Here the region is removed after the hints are hidden, unlike the other click steps.
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on EnvironmentManager's building-edit confirm button, waiting 0.5 s so the
    /// button is in place after the preceding build selection.
    /// </summary>
    class ClickConfirmBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ClickConfirmBtnStep(GuideSystem guideSystem) : base(guideSystem, 0.5f)
        {
        }

        protected override void OnStartGuide()
        {
            // The button comes from EnvironmentManager, not from a UIManager view.
            var btn = Singleton<EnvironmentManager>.Instance.GetBuildingEditConfirmBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickConfirmBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        void OnClickConfirmBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<EnvironmentManager>.Instance.GetBuildingEditConfirmBtn().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on the speed-up button of the build-time UI that WorldUIManager holds for the
    /// given building code.
    /// </summary>
    class ClickSpeedUpBtnStep : GuideStep
    {
        string buildingCode;
        public ClickSpeedUpBtnStep(GuideSystem guideSystem, string buildCode) : base(guideSystem, 0)
        {
            buildingCode = buildCode;
        }

        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        protected override void OnStartGuide()
        {
            // The button is looked up by building code again in the click handler rather than
            // cached.
            var btn = Singleton<WorldUIManager>.Instance.GetBuildTimeUI(buildingCode).SpeedUpBtn;
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickSpeedUpBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        private void OnClickSpeedUpBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<WorldUIManager>.Instance.GetBuildTimeUI(buildingCode).SpeedUpBtn.OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Guided click on the complete button of BuildTimeSpeedUpUI, after a 0.5 s wait.
    /// </summary>
    class ConfirmClickSpeedUpBtnStep : GuideStep
    {
        GuideClickHintUI_UILogic.RectangularActionReciverRegion _region;

        public ConfirmClickSpeedUpBtnStep(GuideSystem guideSystem) : base(guideSystem, 0.5f)
        {
        }

        protected override void OnStartGuide()
        {
            var btn = SingletonDontDestroy<UIManager>.Instance.GetView<BuildTimeSpeedUpUI>(nameof(BuildTimeSpeedUpUI)).GetCompleteBtn();
            var rectT = btn.GetComponent<RectTransform>();
            var pivotScreenPos = SingletonDontDestroy<CameraController>.Instance.MainCamera.WorldToScreenPoint(rectT.transform.position);
            _region = new GuideClickHintUI_UILogic.RectangularActionReciverRegion(OnClickCompleteBtn, pivotScreenPos, rectT.sizeDelta);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .AddRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowGuideClickHint(btn.transform.position);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .ShowMaskClickHint(pivotScreenPos, rectT.sizeDelta);
        }

        void OnClickCompleteBtn(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The click is forwarded through the button's ClickCheck component.
            SingletonDontDestroy<UIManager>.Instance.GetView<BuildTimeSpeedUpUI>(nameof(BuildTimeSpeedUpUI)).
                GetCompleteBtn().GetComponent<ClickCheck>().OnPointerClick(eventData);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .RemoveRegion(_region);
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideGuideClickHint();
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI))
                .HideMaskClickHint();
            EndGuide();
        }
    }

    /// <summary>
    /// Waits, with click-hint raycasts off, until FarmLevelUpUI is showing and has raised its
    /// hint-hide event, then ends and turns raycasts back on.
    /// </summary>
    class WaitFarmLevelUpHintHideStep : GuideStep
    {
        public WaitFarmLevelUpHintHideStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI)).SetRaycastActive(false);
            SingletonDontDestroy<Framework.Game>.Instance.StartCoroutine(Wait_IE());
        }

        IEnumerator Wait_IE()
        {
            // Polls once per frame; if FarmLevelUpUI never shows, the step never ends and the
            // chain stops here.
            while (!SingletonDontDestroy<UIManager>.Instance.IsUIShowing(nameof(FarmLevelUpUI)))
            {
                yield return null;
            }
            // Subscribes only after the view is showing, so a hide event raised before that point
            // is not seen.
            SingletonDontDestroy<UIManager>.Instance.GetView<FarmLevelUpUI>(nameof(FarmLevelUpUI)).FarmLevelUpHintHideEvent += HideFarmLevelUpHint;
        }

        /// <summary>
        /// Unsubscribes before ending so a later raise of the event cannot end this step twice.
        /// </summary>
        void HideFarmLevelUpHint()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<FarmLevelUpUI>(nameof(FarmLevelUpUI)).FarmLevelUpHintHideEvent -= HideFarmLevelUpHint;
            EndGuide();
        }

        /// <summary>
        /// Restores the raycasts turned off in OnStartGuide before the next dialogue starts.
        /// </summary>
        protected override void OnEndGuide()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<GuideClickHintUI>(nameof(GuideClickHintUI)).SetRaycastActive(true);
        }
    }

    /// <summary>
    /// Shows FarmFlowChartUI with its chart and ends only when that view raises
    /// HideFarFlowChartEvent.
    /// </summary>
    class ShowFlowChartStep : GuideStep
    {
        public ShowFlowChartStep(GuideSystem guideSystem) : base(guideSystem, 0)
        {
        }

        protected override void OnStartGuide()
        {
            // Uses the same view and layer that StartGuideOnStart shows when the guide is not
            // running.
            var ui = SingletonDontDestroy<UIManager>.Instance.ShowView<FarmFlowChartUI>(nameof(FarmFlowChartUI), "GuideHint");
            ui.ShowChartObj();
            // The handler is added after the chart is shown; HideChartHint removes it before
            // ending so the step ends once.
            ui.HideFarFlowChartEvent += HideChartHint;
        }

        void HideChartHint()
        {
            SingletonDontDestroy<UIManager>.Instance.GetView<FarmFlowChartUI>(nameof(FarmFlowChartUI)).HideFarFlowChartEvent -= HideChartHint;
            EndGuide();
        }
    }
}
