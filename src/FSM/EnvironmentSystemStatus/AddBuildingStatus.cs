/*
 * Runs the placement of a newly bought building as one state of the environment state machine. On
 * entry it charges the coin price, picks a starting grid reference, shows the hint building and
 * pauses world activity. It then hands touch input to one of two nested sub-states. In Normal,
 * tapping the hint building starts Dragging. In Dragging, each frame moves the hint and updates
 * the shared reference until any touch change returns to Normal. The hint view's confirm and
 * cancel callbacks finish placement, and OnExit resumes what OnEnter paused.
 */
using BigInteger = System.Numerics.BigInteger;
using Framework;
using Framework.Core;
using Framework.FSM;
using Model;
using UnityEngine;

namespace FSM.EnvironmentSystemStatus
{
    public class AddBuildingStatus : EnvironmentSystemStatus
    {
        /// <summary>
        /// Set from args in OnEnter and read by every later method, so OnEnter must run first.
        /// </summary>
        private BuildingData addBuildingData;
        /// <summary>
        /// Grid reference of the hint building, changed by dragging and used for the rule check,
        /// the build, and restoring blocks on cancel.
        /// </summary>
        private Vector2Int addBuildingPlaceRef;
        /// <summary>
        /// Amount charged in OnEnter, kept so that cancelling refunds exactly that sum.
        /// </summary>
        private BigInteger buildingPrice;
        private EnvironmentSystem _environmentSystem;

        #region InnerStatus
        /// <summary>
        /// Each sub-state owns its own input event handlers: it registers them in OnEnter and
        /// unregisters them in OnExit, through the parent's SwitchStatus.
        /// </summary>
        private abstract class InnerStatus
        {
            protected AddBuildingStatus parentStatus;

            public abstract void Update(float deltaTime);

            public abstract void OnEnter();

            public abstract void OnExit();

            public abstract bool IsCameraCanMove();

            public InnerStatus(AddBuildingStatus parentStatus)
            {
                this.parentStatus = parentStatus;
            }
        }
        private class NormalStatus : InnerStatus
        {
            public NormalStatus(AddBuildingStatus parentStatus) : base(parentStatus) { }

            public override void Update(float deltaTime) { }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDownEvent);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDownEvent);
            }

            public override bool IsCameraCanMove()
            {
                return true;
            }

            private void OnSingleTouchDownEvent(Touch[] touches)
            {
                ProcessItemSelect(touches[0].position);
            }

            /// <summary>
            /// Taps over UI are ignored. Otherwise a ray goes from the tap's world point along the
            /// camera's forward direction for 100 units, hitting only the InteractiveItem layer.
            /// Dragging starts only if one of the hits is the hint building's own transform.
            /// </summary>
            private void ProcessItemSelect(Vector2 touchPosition)
            {
                if(SingletonDontDestroy<TouchInput>.Instance.InputData.IsPointerOverUI)
                {
                    return;
                }
                var camera = SingletonDontDestroy<CameraController>.Instance.MainCamera;
                var ray = new Ray(camera.ScreenToWorldPoint(touchPosition), camera.transform.forward);
                RaycastHit[] objects = Physics.RaycastAll(ray, 100f, 1 << LayerMask.NameToLayer("InteractiveItem"));
                if (objects.Length > 0)
                {
                    for (int i = 0; i < objects.Length; i++)
                    {
                        // Other interactive items hit by the same ray do not start dragging.
                        if (objects[i].transform == Singleton<EnvironmentManager>.Instance.HintBuildingCtrl.transform)
                        {
                            parentStatus.SwitchStatus(new DraggingStatus(parentStatus));
                            return;
                        }
                    }
                }
            }
        }

        private class DraggingStatus : InnerStatus
        {
            private EnvironmentView _environmentView;

            public DraggingStatus(AddBuildingStatus parentStatus) : base(parentStatus)
            {
                _environmentView = CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment);
            }

            public override void Update(float deltaTime)
            {
                // Only touch 0 is read; the previous position is rebuilt as the current position
                // minus this frame's delta.
                var touchDelta = SingletonDontDestroy<TouchInput>.Instance.GetTouchDelta(0);
                var touchPostion = SingletonDontDestroy<TouchInput>.Instance.GetTouchPosition(0);
                var originPosition = touchPostion - touchDelta;
                var camera = SingletonDontDestroy<CameraController>.Instance.MainCamera;
                var delta = camera.ScreenToWorldPoint(touchPostion) - camera.ScreenToWorldPoint(originPosition);

                // The constant is 40 degrees in radians. Screen-space y is scaled by 1 / (cos 40°
                // × sin 40°) ≈ 1 / (0.766 × 0.643) ≈ 2.03 into world z, so a y delta of 0.5 moves
                // the hint about 1.02 along z, while x passes through unchanged.
                const float offsetAngle = 40f / 180f * Mathf.PI;
                var offset = new Vector3(delta.x, 0, delta.y / Mathf.Cos(offsetAngle) / Mathf.Sin(offsetAngle));
                // The view returns the hint's new position, which the parent turns into a grid
                // reference.
                var newPlacePos = _environmentView.SetHintBuildingFollow(offset);
                parentStatus.UpdateCurrentPlacePos(newPlacePos);
            }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override bool IsCameraCanMove()
            {
                return false;
            }

            /// <summary>
            /// Any change in touch input, whatever it is, ends the drag.
            /// </summary>
            private void OnTouchInputChange(Touch[] touches)
            {
                parentStatus.SwitchStatus(new NormalStatus(parentStatus));
            }
        }
        #endregion

        /// <summary>
        /// Null until OnEnter calls SwitchStatus. Update, IsCameraCanMove and OnExit dereference it
        /// directly.
        /// </summary>
        private AddBuildingStatus.InnerStatus currentStatus;

        public AddBuildingStatus(IFSM fsm) : base(fsm)
        {
            // The owning state machine must be an EnvironmentSystem, or this cast throws.
            _environmentSystem = (EnvironmentSystem)fsm;
        }


        public override void Update(float deltaTime)
        {
            currentStatus.Update(deltaTime);
        }

        public override void OnEnter(params object[] args)
        {
            // args[0] must be a BuildingData; the `as` cast yields null for anything else, and the
            // following lines would then fail.
            addBuildingData = args[0] as BuildingData;
            UIManager.Instance.HideView("TruckCargoListUI");
            UIManager.Instance.HideView("MainBottomUI");
            UIManager.Instance.HideView("MainTopUI");
            UIManager.Instance.HideView("CreateBuildingUI");
            //扣费
            int facilityConstructedAmount = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetSpecificFacilityBuildingAmount(addBuildingData.BuildingCode);
            int facilityUnderConstructionAmount = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).GetSpecificUnderConstructionBuildingAmount(addBuildingData.BuildingCode);
            // The price row is looked up by the count of this building code already built plus
            // under construction. For example, 2 built and 1 under construction looks up the row
            // for count 3.
            FacilityBuildData facilityBuildData = DataManager.Instance.GetFacilityBuildData(addBuildingData.BuildingCode, facilityConstructedAmount + facilityUnderConstructionAmount);
            CALRENOFrame.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).ConsumeCoin(facilityBuildData.BuildPrice.Value, "建造设施");
            buildingPrice = facilityBuildData.BuildPrice.Value;
            //计算悬浮建筑的显示位置，如果新手引导，则使用引导指定的位置
            var guideSystem = CALRENOFrame.Instance.System.GetSystem<GuideSystem>(SystemFlag.Guide);
            // The reference is chosen in this order: the guide's fixed position while the guide
            // runs and its x is non-negative. Next, a position the environment model already holds
            // for this place data. Otherwise, one calculated from the camera's middle horizontal
            // point.
            addBuildingPlaceRef = guideSystem.isSystemRunning && guideSystem.buildFixedRefPos.x >= 0 ?
                guideSystem.buildFixedRefPos : 
                CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).TryGetBuildingPlacedInitRefPos(addBuildingData.PlaceData, out Vector2Int existPos)
                    ? existPos : EnvironmentManager.CalculateBuildingPlaceRef(SingletonDontDestroy<CameraController>.Instance.GetCameraMiddleHorizontalPoint);
            SingletonDontDestroy<CameraController>.Instance.FocusRefPos(addBuildingPlaceRef, addBuildingData.PlaceData);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment)
                .ShowAllHintForAddNewBuilding(addBuildingData, addBuildingPlaceRef, ConfirmCreateNewBuilding, CancelCreateNewBuilding);
            // Blocks touched here are put back by RecoverPreBlockWhenPlacingBuilding on cancel,
            // using the same reference and place data.
            _environmentSystem.ProcessBlockWhenPlacingBuilding(addBuildingPlaceRef, addBuildingData.PlaceData);
            // The confirm button starts enabled only if the starting reference already satisfies
            // the place rule.
            AutoSetBuildingEditoUIConfirmBtnActive();
            //暂停所有动画
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).PauseAllFacilityAnimation();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).HideAndPauseRabbitsBehaviour();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).EndAllRabbitsMoveStatus();
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).PauseSystem();
            Singleton<VFXManager>.Instance.PauseAllVfx();
            Singleton<WorldUIManager>.Instance.EnterEditLayoutOrAddBuildingStat();
            UIManager.Instance.GetView<FarmFlowChartUI>("FarmFlowChartUI")?.HideHelpBtn();
            //Input
            SwitchStatus(new NormalStatus(this));
        }

        public void ConfirmCreateNewBuilding()
        {
            //检查，开始建造
            if(!CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).IsBuildingSatisfiedPlaceRule(addBuildingPlaceRef, addBuildingData.PlaceData))
            {
                CancelCreateNewBuilding();
                return;
            }
            // Occupied blocks are recorded before construction starts, at the final dragged
            // reference.
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).AddBuildingOccupiedBlock(addBuildingPlaceRef, addBuildingData);
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).StartBuildConstruct(addBuildingData, addBuildingPlaceRef);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndAddBuilding();
            _environmentSystem.EndAddNewBuilding();
            SingletonDontDestroy<SDKManager>.Instance.RabbitBuildConfirm(addBuildingData.BuildingCode);
        }

        /// <summary>
        /// Reverses OnEnter's effects on blocks and coins: it restores the blocks, ends the hint
        /// view and refunds buildingPrice.
        /// </summary>
        public void CancelCreateNewBuilding()
        {
            _environmentSystem.RecoverPreBlockWhenPlacingBuilding(addBuildingPlaceRef, addBuildingData.PlaceData);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndAddBuilding();
            _environmentSystem.EndAddNewBuilding();
            SingletonDontDestroy<SDKManager>.Instance.RabbitBuildCancel(addBuildingData.BuildingCode);
            // The refund uses the stored price, not a fresh lookup, so it equals what OnEnter
            // charged.
            CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).AddCoin(buildingPrice, "建造取消", false);
        }

        private void UpdateCurrentPlacePos(Vector3 pos)
        {
            // The environment system maps the old reference and the new world position to the
            // reference that is kept. That value replaces the field, and the confirm button is
            // then re-evaluated against it.
            addBuildingPlaceRef = _environmentSystem.OnHintBuildingUpdate(addBuildingPlaceRef, pos, addBuildingData.PlaceData);
            AutoSetBuildingEditoUIConfirmBtnActive();
        }

        /// <summary>
        /// Keeps the confirm button's interactivity equal to the place-rule result at the current
        /// reference.
        /// </summary>
        private void AutoSetBuildingEditoUIConfirmBtnActive()
        {
            Singleton<EnvironmentManager>.Instance.SetBuildingEditUIConfirmBtnInteracitve(
                SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment)
                .IsBuildingSatisfiedPlaceRule(addBuildingPlaceRef, addBuildingData.PlaceData));
        }

        /// <summary>
        /// Undoes the pauses made in OnEnter and removes the sub-state's input handlers; rabbit
        /// move states ended there are not restored.
        /// </summary>
        public override void OnExit()
        {
            // Unregisters the active sub-state's input handler first, so no touch events reach
            // this state after it exits.
            currentStatus.OnExit();
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ResumeAllFacilityAnimation();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).ShowAndResumeRabbitsBehaviour();
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).ResumeSystem();
            Singleton<VFXManager>.Instance.ResumeAllVfx();
            Singleton<WorldUIManager>.Instance.ExitEditLayoutOrAddBuildingStat();
            UIManager.Instance.GetView<FarmFlowChartUI>("FarmFlowChartUI")?.ShowHelpBtn();
        }

        /// <summary>
        /// Building clicks are ignored while placing.
        /// </summary>
        public override void OnClickBuilding(BaseBuildingCtrl buildingCtrl) { }

        public override bool IsCameraCanMove()
        {
            // Delegates to the sub-state: true in Normal, false while dragging.
            return currentStatus.IsCameraCanMove();
        }

        /// <summary>
        /// Exits the old sub-state before entering the new one, so at most one set of input
        /// handlers is registered at a time. The null check covers the first switch from OnEnter.
        /// </summary>
        private void SwitchStatus(InnerStatus status)
        {
            currentStatus?.OnExit();
            currentStatus = status;
            currentStatus.OnEnter();
        }
    }

}
