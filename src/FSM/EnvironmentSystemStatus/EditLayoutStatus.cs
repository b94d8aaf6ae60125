/*
 * Runs the environment FSM's layout-editing mode as a nested state machine. Entering pauses
 * facility animations, rabbits, the build system and VFX and shows the edit UI. Leaving resumes
 * them and lets the active inner state undo an unfinished edit. Inner states own touch input in
 * turn: an idle state picks a building by raycast, dragging states move it each frame and fall
 * back to a waiting state when touch input changes, and waiting states resume the drag on another
 * tap. Moves of map buildings and placements from the inventory keep their progress in shared
 * fields. Confirm and cancel callbacks handed to EnvironmentView, or a recycle, restore blocks and
 * return to idle.
 */
using Data;
using Framework;
using System;
using UnityEngine;
using Framework.Core;
using Model;


namespace FSM.EnvironmentSystemStatus
{
    public class EditLayoutStatus : EnvironmentSystemStatus
    {
        /// <summary>
        /// Cast from the FSM given to the constructor. It supplies the block-processing and
        /// hint-update calls shared by the map drags and inventory placement.
        /// </summary>
        private EnvironmentSystem _environmentSystem;

        /// <summary>
        /// Save record of the building being placed from the inventory. It is set in
        /// StartPlaceBuildingFromInventory and read by the inventory confirm and cancel callbacks.
        /// </summary>
        private BuildingPlaceSaveData currentBuildingFromInventory;

        /// <summary>
        /// Static data looked up from that record's building code. Its PlaceData gives the
        /// footprint used for block updates and place-rule checks.
        /// </summary>
        private BuildingData currentBuildingFromInventoryData;

        /// <summary>
        /// Current cell of the inventory building. It starts at the remembered or camera-centred
        /// cell and is replaced on each drag update by whatever OnHintBuildingUpdate returns.
        /// </summary>
        private Vector2Int addBuildingPlaceRef;

        /// <summary>
        /// Building picked on the map. SetCurrentDraggingBuilding assigns it before checking
        /// whether it can be laid out, and only OnCurrentBuildingRecycled clears it.
        /// </summary>
        private BaseBuildingCtrl currentLayoutBuildingCtrl;

        /// <summary>
        /// Data of the picked building. It is read from the build model when the building is under
        /// construction and from the environment model otherwise.
        /// </summary>
        private BuildingData currentLayoutBuildingData;

        /// <summary>
        /// Cell the picked building stood on when it was picked. Cancels move the building back
        /// here, and a confirm at this same cell is handled as a cancel.
        /// </summary>
        private Vector2Int initLayoutBuidlingRefPos;

        /// <summary>
        /// Cell the picked building would land on, updated while dragging. It is compared with the
        /// start cell on confirm and used to reset block styles on cancel.
        /// </summary>
        private Vector2Int currentLayoutRefPos;

        /// <summary>
        /// Active inner state. It is null before OnEnter and after OnExit, so Update and
        /// IsCameraCanMove depend on the parent state having been entered.
        /// </summary>
        private InnerStatus currentStatus;

        /// <summary>
        /// Base for the inner states. Each one registers its input handlers in OnEnter and removes
        /// them in OnExit, so after SwitchStatus only one state's handlers are live.
        /// </summary>
        private abstract class InnerStatus
        {
            protected EditLayoutStatus parentStatus;

            protected InnerStatus(EditLayoutStatus parentStatus)
            {
                this.parentStatus = parentStatus;
            }

            public abstract void Update(float deltaTime);

            public abstract void OnEnter();

            public abstract void OnExit();

            /// <summary>
            /// Called only from the parent's OnExit, just before OnExit, so a state can undo a
            /// half-finished edit when the mode is left.
            /// </summary>
            public abstract void OnParentStatusExit();

            /// <summary>
            /// The parent forwards this answer from IsCameraCanMove. The dragging states return
            /// false, so a drag moves the building instead of the camera.
            /// </summary>
            public abstract bool IsCameraCanMove();
        }

        /// <summary>
        /// Idle state. A tap on the map picks a building, and the kind of building picked decides
        /// which dragging state follows.
        /// </summary>
        private class NormalStatus : InnerStatus
        {
            public NormalStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
            }

            public override void Update(float deltaTime) { }

            public override void OnEnter()
            {

                InputEventManager.RegisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDownEvent);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDownEvent);
            }
            public override void OnParentStatusExit()
            {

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
            /// Casts a ray from the touched screen point along the camera's forward axis, against
            /// the InteractiveItem layer only, up to 100 units. Taps over UI are ignored.
            /// </summary>
            private void ProcessItemSelect(Vector2 touchPosition)
            {
                if (TouchInput.Instance.InputData.IsPointerOverUI)
                {
                    return;
                }
                // NameToLayer gives a layer index, so shifting 1 by it builds a one-layer mask;
                // for example, index 8 gives mask 256.
                LayerMask layerMask = 1 << LayerMask.NameToLayer("InteractiveItem");
                Ray ray = new Ray(CameraController.Instance.MainCamera.ScreenToWorldPoint(touchPosition),
                                          CameraController.Instance.MainCamera.transform.forward);
                var hits = Physics.RaycastAll(ray, 100f, layerMask);

                // Hits are tried one by one. The first building that is under construction or may
                // be laid out starts a drag and ends the loop.
                if (hits.Length>0)
                {
                    for (int i = 0; i < hits.Length; i++)
                    {
                        BaseBuildingCtrl buildingCtrl = hits[i].transform.GetComponent<BaseBuildingCtrl>();

                        // This returns true only for an under-construction building. For any other
                        // building, SetCurrentDraggingBuilding has already lifted it if it can be
                        // laid out, or shown a can't-move hint if it cannot.
                        if (parentStatus.SetCurrentDraggingBuilding(buildingCtrl))
                        {
                            // Shows hints wired to the under-construction confirm and cancel
                            // callbacks and frees the start footprint before handing input to the
                            // dragging state.
                            parentStatus.StartDraggingUnderConstructionBuilding();
                            parentStatus.SwitchStatus(new DraggingUnderConstructionStatus(parentStatus));
                            return;
                        }

                        // Looks up the placed building's save data at its cell to report the
                        // selection and to check CanLayout. A building that cannot be laid out is
                        // skipped and the next hit is tried.
                        var buildingPlaceData = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(buildingCtrl.RefPos);
                        var buildingData = DataManager.Instance.GetBuildingData(buildingPlaceData.BuildingCode);

                        if (buildingData.CanLayout)
                        {
                            SDKManager.Instance.RabbitLayoutSelectUp(buildingPlaceData);
                            // Hints use the normal confirm and cancel callbacks, and the dragging
                            // state entered next shows the recycle button.
                            parentStatus.StartDraggingBuilding();
                            parentStatus.SwitchStatus(new DraggingStatus(parentStatus));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reached when a drag's touch input changes. The building stays lifted where it was left,
        /// and the camera may move until the same building is tapped again.
        /// </summary>
        private class WaitingToDragStatus : InnerStatus
        {
            public WaitingToDragStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
            }

            public override void Update(float deltaTime) { }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDown);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDown);
            }

            public override void OnParentStatusExit()
            {
                // Leaving edit mode while a building is picked but not being dragged puts it back
                // at its start cell and restores the occupied blocks; passing true also brings
                // back the build time UI if the building has build save data. The building also
                // leaves the BeyondWorldUI layer it was lifted to, as the cancel paths do.
                parentStatus.currentLayoutBuildingCtrl.SetBuildingCurrentLayer("Building");
                parentStatus.CancelPlaceBuildingWithoutSwitchStatus(true);
            }

            public override bool IsCameraCanMove()
            {
                return true;
            }

            private void OnSingleTouchDown(Touch[] touches)
            {
                ProcessItemSelect(touches[0].position);
            }

            private void ProcessItemSelect(Vector2 touchPosition)
            {
                if (TouchInput.Instance.InputData.IsPointerOverUI)
                {
                    return;
                }
                LayerMask layerMask = 1 << LayerMask.NameToLayer("InteractiveItem");
                Ray ray = new Ray(CameraController.Instance.MainCamera.ScreenToWorldPoint(touchPosition),
                                          CameraController.Instance.MainCamera.transform.forward);
                var hits = Physics.RaycastAll(ray, 100f, layerMask);

                if (hits.Length>0)
                {
                    // The hits come in no order, so each is checked for the waiting building; an
                    // under-construction one resumes its own drag state, without the recycle button.
                    for (int i = 0; i < hits.Length; i++)
                    {
                        BaseBuildingCtrl buildingCtrl = hits[i].transform.GetComponent<BaseBuildingCtrl>();
                        // Only the building already picked resumes its drag. Taps on other
                        // buildings are ignored until a confirm or cancel ends the edit.
                        if (buildingCtrl == parentStatus.currentLayoutBuildingCtrl)
                        {
                            bool isUnderConstruction = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).IsBuildingUnderConstruction(buildingCtrl.RefPos, out _);
                            parentStatus.SwitchStatus(isUnderConstruction ? new DraggingUnderConstructionStatus(parentStatus) : new DraggingStatus(parentStatus));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dragging state for a building still under construction. It moves the building the same
        /// way as DraggingStatus but never shows the recycle button.
        /// </summary>
        private class DraggingUnderConstructionStatus : InnerStatus
        {
            public DraggingUnderConstructionStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
            }

            /// <summary>
            /// Turns this frame's touch movement into a world delta by projecting the current and
            /// previous touch points through the main camera and subtracting them.
            /// </summary>
            public override void Update(float deltaTime)
            {

                var touchDelta = TouchInput.Instance.GetTouchDelta(0);
                var currentPos = TouchInput.Instance.GetTouchPosition(0);
                var oldPos = currentPos - touchDelta;

                var camera = CameraController.Instance.MainCamera;
                var deltaRealWorldPos = camera.ScreenToWorldPoint(currentPos) - camera.ScreenToWorldPoint(oldPos);

                // The world y delta is divided by both the cosine and the sine of this fixed angle
                // before it is used as z. Their product is about 0.492, so a y delta of 0.5
                // becomes about 1.02 on z.
                float worldRotation = 0.69813174f;

                // x passes through unchanged and the vertical part stays 0, so the building only
                // slides across the ground plane.
                parentStatus.OnUpdateBuildingCtrlPosition(new Vector3(deltaRealWorldPos.x, 0,
                    deltaRealWorldPos.y / Mathf.Cos(worldRotation) / Mathf.Sin(worldRotation)));
            }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnParentStatusExit()
            {

            }

            public override bool IsCameraCanMove()
            {
                return false;
            }

            /// <summary>
            /// Any change in touch input ends the drag, and the building is kept where it is in the
            /// waiting state.
            /// </summary>
            private void OnTouchInputChange(Touch[] touches)
            {
                parentStatus.SwitchStatus(new WaitingToDragStatus(parentStatus));
            }
        }

        /// <summary>
        /// Dragging state for a placed building that may be laid out. Entering it shows the recycle
        /// button, which confirm, cancel and OnCurrentBuildingRecycled hide again.
        /// </summary>
        private class DraggingStatus : InnerStatus
        {
            public DraggingStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
            }

            public override void Update(float deltaTime)
            {

                // Uses the same screen-to-ground conversion as the under-construction drag, so a
                // change to one should be matched in the other.
                var touchDelta = TouchInput.Instance.GetTouchDelta(0);
                var currentPos = TouchInput.Instance.GetTouchPosition(0);
                var oldPos = currentPos - touchDelta;

                var camera = CameraController.Instance.MainCamera;
                var deltaRealWorldPos = camera.ScreenToWorldPoint(currentPos) - camera.ScreenToWorldPoint(oldPos);

                float worldRotation = 0.69813174f;

                parentStatus.OnUpdateBuildingCtrlPosition(new Vector3(deltaRealWorldPos.x, 0,
                    deltaRealWorldPos.y / Mathf.Cos(worldRotation) / Mathf.Sin(worldRotation)));
            }

            public override void OnEnter()
            {
                UIManager.Instance.GetView<EditLayoutUI>("EditLayoutUI").ShowRecycleBtn();

                InputEventManager.RegisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnParentStatusExit()
            {

            }

            public override bool IsCameraCanMove()
            {
                return false;
            }

            private void OnTouchInputChange(Touch[] touches)
            {
                parentStatus.SwitchStatus(new WaitingToDragStatus(parentStatus));
            }
        }

        /// <summary>
        /// Waiting state for an inventory placement. Only a tap that hits EnvironmentManager's hint
        /// building starts dragging it, and any other tap is ignored.
        /// </summary>
        private class WaitingToDragInventoryBuildingStatus : InnerStatus
        {
            public WaitingToDragInventoryBuildingStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
            }

            public override void Update(float deltaTime) { }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDown);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.SingleTouchDown, OnSingleTouchDown);
            }

            private void OnSingleTouchDown(Touch[] touches)
            {
                ProcessItemSelect(touches[0].position);
            }

            private void ProcessItemSelect(Vector2 touchPosition)
            {
                if (TouchInput.Instance.InputData.IsPointerOverUI)
                {
                    return;
                }
                LayerMask layerMask = 1 << LayerMask.NameToLayer("InteractiveItem");
                Ray ray = new Ray(CameraController.Instance.MainCamera.ScreenToWorldPoint(touchPosition),
                                          CameraController.Instance.MainCamera.transform.forward);
                var hits = Physics.RaycastAll(ray, 100f, layerMask);
                if(hits.Length!=0)
                {
                    for(int i=0;i<hits.Length;i++)
                    {
                        // Compared by transform against the hint building, so only a tap on that
                        // preview starts the drag.
                        if (hits[i].transform==EnvironmentManager.Instance.HintBuildingCtrl.transform)
                        {
                            parentStatus.SwitchStatus(new DraggingInventoryBuildingStatus(parentStatus));
                            return;
                        }
                    }
                }
            }

            public override void OnParentStatusExit()
            {

            }

            public override bool IsCameraCanMove()
            {
                return true;
            }
        }

        /// <summary>
        /// Drags the inventory preview. EnvironmentView moves the hint building by the ground delta
        /// and returns its centre position, which is used to work out the new candidate cell.
        /// </summary>
        private class DraggingInventoryBuildingStatus : InnerStatus
        {
            private EnvironmentView _environmentView;

            public DraggingInventoryBuildingStatus(EditLayoutStatus parentStatus) : base(parentStatus)
            {
                // Fetched once per instance, because each switch into this state creates a new
                // instance.
                _environmentView = CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment);
            }

            public override void Update(float deltaTime)
            {
                var touchDelta = TouchInput.Instance.GetTouchDelta(0);
                var currentPos = TouchInput.Instance.GetTouchPosition(0);
                var oldPos = currentPos - touchDelta;

                var camera = CameraController.Instance.MainCamera;
                var deltaRealWorldPos = camera.ScreenToWorldPoint(currentPos) - camera.ScreenToWorldPoint(oldPos);

                float worldRotation = 0.69813174f;

                // Here the view moves the hint itself, unlike the map drags, where
                // OnUpdateBuildingCtrlPosition moves the building's transform.
                var baseBuildingCtrlCenterCenterPosition = _environmentView.SetHintBuildingFollow(new Vector3(
                    deltaRealWorldPos.x, 0,
                    deltaRealWorldPos.y / Mathf.Cos(worldRotation) / Mathf.Sin(worldRotation)));

                parentStatus.UpdateInventoryBuildingCtrlPosition(baseBuildingCtrlCenterCenterPosition);
            }

            public override void OnEnter()
            {
                InputEventManager.RegisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnExit()
            {
                InputEventManager.UnregisterEvent(InputEventEnum.TouchInputChange, OnTouchInputChange);
            }

            public override void OnParentStatusExit()
            {

            }

            private void OnTouchInputChange(Touch[] touches)
            {
                parentStatus.SwitchStatus(new WaitingToDragInventoryBuildingStatus(parentStatus));
            }

            public override bool IsCameraCanMove()
            {
                return false;
            }
        }

        /// <summary>
        /// The cast gives null for any IFSM that is not an EnvironmentSystem, and every drag path
        /// calls through _environmentSystem.
        /// </summary>
        public EditLayoutStatus(Framework.FSM.IFSM fsm) : base(fsm)
        {
            _environmentSystem = fsm as EnvironmentSystem;
        }

        /// <summary>
        /// Forwards each tick to the active inner state, so OnEnter must have run first or
        /// currentStatus is null.
        /// </summary>
        public override void Update(float deltaTime)
        {
            currentStatus.Update(deltaTime);
        }

        /// <summary>
        /// NormalStatus is entered only after every pause and UI step, so the picking handler is
        /// the last thing registered.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            SDKManager.Instance.RabbitLayoutModeOpen();
            
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ShowAllLayoutBlocks();
            UIManager.Instance.ShowView<EditLayoutUI>("EditLayoutUI", "Normal");
            UIManager.Instance.HideView("MainBottomUI");
            UIManager.Instance.HideView("MainTopUI");
            UIManager.Instance.HideView("TruckCargoListUI");

            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).PauseAllFacilityAnimation();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).HideAndPauseRabbitsBehaviour();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).EndAllRabbitsMoveStatus();
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).PauseSystem();
            VFXManager.Instance.PauseAllVfx();
            // 当处于布局或者添加建筑物的状态时，所有建筑物底部名称标志 变为可看见
            WorldUIManager.Instance.EnterEditLayoutOrAddBuildingStat();
            UIManager.Instance.GetView<FarmFlowChartUI>("FarmFlowChartUI").HideHelpBtn();

            SwitchStatus(new NormalStatus(this));
        }

        public override void OnExit()
        {
            SDKManager.Instance.RabbitLayoutModeClose();
            
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).HideAllLayoutBlocks();
            UIManager.Instance.HideView("EditLayoutUI");

            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ResumeAllFacilityAnimation();
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).ShowAndResumeRabbitsBehaviour();
            CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).ResumeSystem();
            VFXManager.Instance.ResumeAllVfx();
            // 布局或者添加建筑物的状态退出时，建筑物底部名称标志根据气泡状态回到之前的显示状态
            WorldUIManager.Instance.ExitEditLayoutOrAddBuildingStat();
            UIManager.Instance.GetView<FarmFlowChartUI>("FarmFlowChartUI").ShowHelpBtn();


            // OnParentStatusExit runs while the edit fields are still set, then OnExit removes the
            // handlers. currentStatus is cleared last so no later call reaches a finished state.
            currentStatus.OnParentStatusExit();
            currentStatus.OnExit();
            currentStatus = null;
        }

        /// <summary>
        /// Records the inventory building and picks its start cell. It then focuses the camera
        /// there, shows the hint with this class's confirm and cancel callbacks, marks the blocks
        /// under the footprint, and waits for a tap on the hint.
        /// </summary>
        public void StartPlaceBuildingFromInventory(BuildingPlaceSaveData buildingPlaceSaveData)
        {
            UIManager.Instance.HideView("BuildingInventoryUI");

            currentBuildingFromInventory = buildingPlaceSaveData;
            currentBuildingFromInventoryData = DataManager.Instance.GetBuildingData(buildingPlaceSaveData.BuildingCode);

            // 尝试根据之前布置时的记录获取布置建筑的坐标 获取不到则根据摄像机视野的中心坐标寻找一个坐标
            addBuildingPlaceRef = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).TryGetBuildingPlacedInitRefPos(currentBuildingFromInventoryData.PlaceData, out var buildingRef)
                ? buildingRef
                : EnvironmentManager.CalculateBuildingPlaceRef(CameraController.Instance.GetCameraMiddleHorizontalPoint);
            CameraController.Instance.FocusRefPos(addBuildingPlaceRef, currentBuildingFromInventoryData.PlaceData);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ShowAllHintForAddBuildingFromInventory(
                currentBuildingFromInventoryData, addBuildingPlaceRef, ConfirmAddBuildingFromInventory, CancelAddBuildingFromInventory);
            _environmentSystem.ProcessBlockWhenPlacingBuilding(addBuildingPlaceRef, currentBuildingFromInventoryData.PlaceData);

            SwitchStatus(new WaitingToDragInventoryBuildingStatus(this));
        }

        /// <summary>
        /// OnHintBuildingUpdate takes the previous cell and the preview's centre and returns the
        /// cell to use next. The confirm step checks the place rule against that cell.
        /// </summary>
        private void UpdateInventoryBuildingCtrlPosition(Vector3 currentPos)
        {
            addBuildingPlaceRef = _environmentSystem.OnHintBuildingUpdate(addBuildingPlaceRef, currentPos, currentBuildingFromInventoryData.PlaceData);
        }

        /// <summary>
        /// Called when the inventory placement is confirmed. A cell that breaks the place rule
        /// turns the confirm into a cancel, so nothing is added.
        /// </summary>
        private void ConfirmAddBuildingFromInventory()
        {
            if (!CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).IsBuildingSatisfiedPlaceRule(addBuildingPlaceRef, currentBuildingFromInventoryData.PlaceData))
            {
                this.CancelAddBuildingFromInventory();
                return;
            }


            EnvironmentView environmentView = CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment);

            environmentView.EndAddBuildingFromInventory();
            // Ends the hint and then creates the real building control at the chosen cell. The
            // upgrade lookup that follows uses BuildingLevel - 1, so a level 1 building reads
            // stage entry 0 and is given level 1.
            BaseBuildingCtrl baseBuildingCtrl = environmentView.AddBuildingFromInventory(currentBuildingFromInventory, currentBuildingFromInventoryData, addBuildingPlaceRef);

            // 设置前端建筑物相关
            baseBuildingCtrl.OnFacilityUpgrade(DataManager.Instance.GetFacilityUpgradeData(currentBuildingFromInventory.BuildingCode, currentBuildingFromInventory.PlaceTime, currentBuildingFromInventory.BuildingLevel - 1).BuildingStage, currentBuildingFromInventory.BuildingLevel);
            // Production facilities also get their saved product code applied. The cast requires
            // every building of that type to be created as a UsualProductionalFacility.
            if (currentBuildingFromInventoryData.BuildingType == BuildingType.ProductionFacility)
                ((UsualProductionalFacility)baseBuildingCtrl).OnFacilityChangeFormula(currentBuildingFromInventory.ProductCode);

            // 设置数据相关
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).AddBuildingFromInventory(addBuildingPlaceRef, currentBuildingFromInventory, currentBuildingFromInventoryData);
            // After the model update, the player, production and rabbit systems are told about the
            // placement in turn, and then the mode returns to idle.
            CALRENOFrame.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).OnPlaceBuildingFromInventory(currentBuildingFromInventory, currentBuildingFromInventoryData, addBuildingPlaceRef);
            // 设置产出相关
            CALRENOFrame.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).OnBuildingAddToMap(currentBuildingFromInventory, true);
            CALRENOFrame.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).AddRabbitForFacility(currentBuildingFromInventory, true, false, true);

            this.EndPlaceBuildingFromInventory();
        }

        /// <summary>
        /// Ends the hint and restores the blocks marked for placement, at the last cell the preview
        /// reached.
        /// </summary>
        private void CancelAddBuildingFromInventory()
        {
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndAddBuildingFromInventory();
            _environmentSystem.RecoverPreBlockWhenPlacingBuilding(addBuildingPlaceRef, currentBuildingFromInventoryData.PlaceData);

            this.EndPlaceBuildingFromInventory();
        }

        /// <summary>
        /// Shared ending for inventory placement. It shows the complete and inventory buttons again
        /// and returns to NormalStatus, leaving the save-record fields set until the next placement
        /// replaces them.
        /// </summary>
        private void EndPlaceBuildingFromInventory()
        {
            EditLayoutUI editLayoutUI = UIManager.Instance.GetView<EditLayoutUI>("EditLayoutUI");
            editLayoutUI.ShowCompleteBtn();
            editLayoutUI.ShowBuildingInventoryBtn();
            SwitchStatus(new NormalStatus(this));
        }

        /// <summary>
        /// Prepares a placed building for dragging. Hints get the normal callbacks, and the
        /// footprint at the start cell is removed from the occupied blocks; a cancel adds it back
        /// in CancelPlaceBuildingWithoutSwitchStatus.
        /// </summary>
        private void StartDraggingBuilding()
        {
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ShowAllHintForLayout(currentLayoutBuildingCtrl, currentLayoutBuildingData, ConfirmPlaceBuilding, CancelPlaceBuilding);
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).RemoveBuildingOccupiedBlock(initLayoutBuidlingRefPos, currentLayoutBuildingData);
            _environmentSystem.ProcessBlockWhenPlacingBuilding(initLayoutBuidlingRefPos, currentLayoutBuildingData.PlaceData);
        }

        /// <summary>
        /// Same steps as StartDraggingBuilding, but with the under-construction callbacks. The
        /// selection report sends a record built from the building code alone, with zero and empty
        /// values in its other fields.
        /// </summary>
        private void StartDraggingUnderConstructionBuilding()
        {
            SDKManager.Instance.RabbitLayoutSelectUp(new Data.BuildingPlaceSaveData(currentLayoutBuildingData.BuildingCode, 0, string.Empty, 0));
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).ShowAllHintForLayout(currentLayoutBuildingCtrl, currentLayoutBuildingData, ConfirmPlaceUnderConstructionBuilding, CancelPlaceUnderConstructionBuilding);
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).RemoveBuildingOccupiedBlock(initLayoutBuidlingRefPos, currentLayoutBuildingData);
            _environmentSystem.ProcessBlockWhenPlacingBuilding(initLayoutBuidlingRefPos, currentLayoutBuildingData.PlaceData);
        }

        /// <summary>
        /// Hands out the picked building's data and start cell, then ends the hints and hides the
        /// recycle button. It also restores blocks around the current cell and forgets the picked
        /// building before returning to NormalStatus.
        /// </summary>
        public void OnCurrentBuildingRecycled(out BuildingData facilityBase, out Vector2Int initRefPos)
        {
            facilityBase = currentLayoutBuildingData;
            initRefPos = initLayoutBuidlingRefPos;

            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndLayout();
            UIManager.Instance.GetView<EditLayoutUI>("EditLayoutUI").HideRecycleBtn();
            _environmentSystem.RecoverPreBlockWhenPlacingBuilding(currentLayoutRefPos, currentLayoutBuildingData.PlaceData);

            currentLayoutBuildingData = null;
            currentLayoutBuildingCtrl = null;
            SwitchStatus(new NormalStatus(this));
        }

        /// <summary>
        /// Moves the building by the ground delta. It then finds its cell from the position minus
        /// the six-unit lift along the camera's back direction, so the cell matches where the
        /// building sits once lowered.
        /// </summary>
        private void OnUpdateBuildingCtrlPosition(Vector3 positionDelta)
        {
            currentLayoutBuildingCtrl.transform.position += positionDelta;
            currentLayoutRefPos = _environmentSystem.OnHintBuildingUpdate(currentLayoutRefPos, currentLayoutBuildingCtrl.transform.position - CameraController.Instance.CameraBackDirection * 6, currentLayoutBuildingData.PlaceData);

            // The confirm button is interactive only while the candidate cell satisfies the place
            // rule.
            Singleton<EnvironmentManager>.Instance.SetBuildingEditUIConfirmBtnInteracitve(CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).IsBuildingSatisfiedPlaceRule(currentLayoutRefPos, currentLayoutBuildingData.PlaceData));
        }

        /// <summary>
        /// Records the tapped building, with its cell as both start and current cell. It returns
        /// true only for a building under construction, and such a building is lifted without any
        /// CanLayout check.
        /// </summary>
        private bool SetCurrentDraggingBuilding(BaseBuildingCtrl buildingCtrl)
        {
            currentLayoutBuildingCtrl = buildingCtrl;
            initLayoutBuidlingRefPos = currentLayoutRefPos = currentLayoutBuildingCtrl.RefPos;

            bool isUnderConstruction = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).IsBuildingUnderConstruction(buildingCtrl.RefPos,out var targetBuildingData);

            if (isUnderConstruction)
            {
                // 若为正在建造的建筑物 逻辑为：
                // 将建筑物投上相机 并将其添加到最上层 将其持有的建造数据挂在这边 并隐藏掉建造时间等UI
                buildingCtrl.transform.position += CameraController.Instance.CameraBackDirection * 6;
                buildingCtrl.SetBuildingCurrentLayerAndOrder("BeyondWorldUI", 0);
                
                // Under construction, the code is read from the build model; placed buildings read
                // theirs from the environment model below.
                string buildingCode = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).GetBuildingCodeByRefPos(currentLayoutBuildingCtrl.RefPos);
                currentLayoutBuildingData = DataManager.Instance.GetBuildingData(buildingCode);

                WorldUIManager.Instance.HideBuildTimeUI(targetBuildingData);
                return isUnderConstruction;
            }

            string buildingCodeWithEnv = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingCodeByRefPos(currentLayoutBuildingCtrl.RefPos);
            currentLayoutBuildingData = DataManager.Instance.GetBuildingData(buildingCodeWithEnv);

            if (currentLayoutBuildingData.CanLayout)
            {
                // Lifting by six units along the camera's back direction brings the building
                // toward the camera. OnUpdateBuildingCtrlPosition subtracts the same offset when
                // it works out the cell.
                buildingCtrl.transform.position += CameraController.Instance.CameraBackDirection * 6;
                buildingCtrl.SetBuildingCurrentLayerAndOrder("BeyondWorldUI", 0);
                return isUnderConstruction;
            }
            else
            {
                // The building stays recorded as picked but is not lifted, and NormalStatus then
                // moves on because CanLayout is false.
                UIManager.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("FACILITYCANNOTMOVE");
                return isUnderConstruction;
            }
        }

        /// <summary>
        /// A drop at the start cell, or on a cell that breaks the place rule, is handled as a
        /// cancel.
        /// </summary>
        private void ConfirmPlaceBuilding()
        {
            if (initLayoutBuidlingRefPos == currentLayoutRefPos || !CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).IsBuildingSatisfiedPlaceRule(currentLayoutRefPos, currentLayoutBuildingData.PlaceData))
            {
                this.CancelPlaceBuilding();
                return;
            }

            // The layer is restored first. Then EnvironmentSystem commits the move, the footprint
            // at the new cell is styled occupied, and the hints end.
            currentLayoutBuildingCtrl.SetBuildingCurrentLayer("Building");
            _environmentSystem.OnConfirmChangeBuildingLayout(initLayoutBuidlingRefPos, currentLayoutRefPos, currentLayoutBuildingCtrl, currentLayoutBuildingData);
            SetLayoutBlockWhenConfirmPlace(currentLayoutRefPos, currentLayoutBuildingData.PlaceData);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndLayout();

            // The selection-down report reads the save data found at the control's RefPos after
            // the move has been committed.
            SDKManager.Instance.RabbitLayoutSelectDown(CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(currentLayoutBuildingCtrl.RefPos));
            UIManager.Instance.GetView<EditLayoutUI>("EditLayoutUI").HideRecycleBtn();
            SwitchStatus(new NormalStatus(this));
        }

        /// <summary>
        /// Like ConfirmPlaceBuilding, but the move is committed through BuildSystem. In both
        /// branches, the build time UI hidden at pick time is restored from the save data at the
        /// control's RefPos.
        /// </summary>
        private void ConfirmPlaceUnderConstructionBuilding()
        {
            if (initLayoutBuidlingRefPos == currentLayoutRefPos || !CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).IsBuildingSatisfiedPlaceRule(currentLayoutRefPos, currentLayoutBuildingData.PlaceData))
            {
                CancelPlaceUnderConstructionBuilding();
            }
            else
            {
                currentLayoutBuildingCtrl.SetBuildingCurrentLayer("Building");
                CALRENOFrame.Instance.System.GetSystem<BuildSystem>(SystemFlag.Build).OnBuildingChangeLayout(initLayoutBuidlingRefPos, currentLayoutRefPos, currentLayoutBuildingCtrl);
                SetLayoutBlockWhenConfirmPlace(currentLayoutRefPos, currentLayoutBuildingData.PlaceData);
                CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndLayout();
                SDKManager.Instance.RabbitLayoutSelectDown(new BuildingPlaceSaveData(currentLayoutBuildingData.BuildingCode, 0, string.Empty, 0));
                SwitchStatus(new NormalStatus(this));
            }
            BuildSaveData buildSaveData = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).GetBuildSaveData(currentLayoutBuildingCtrl.RefPos);
            WorldUIManager.Instance.RecoveryBuildTimeUI(buildSaveData);
        }

        /// <summary>
        /// Restores a placed building through the shared undo and reports the cancel with its save
        /// data. It hides the recycle button before returning to idle.
        /// </summary>
        private void CancelPlaceBuilding()
        {
            currentLayoutBuildingCtrl.SetBuildingCurrentLayer("Building");
            this.CancelPlaceBuildingWithoutSwitchStatus(false);
            SDKManager.Instance.RabbitLayoutSelectCancel(
                CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildingData(currentLayoutBuildingCtrl.RefPos)
                );

            UIManager.Instance.GetView<EditLayoutUI>("EditLayoutUI").HideRecycleBtn();
            SwitchStatus(new NormalStatus(this));
        }

        /// <summary>
        /// This cancel also restores the build time UI that was hidden when the building was
        /// picked.
        /// </summary>
        private void CancelPlaceUnderConstructionBuilding()
        {
            currentLayoutBuildingCtrl.SetBuildingCurrentLayer("Building");
            this.CancelPlaceBuildingWithoutSwitchStatus(false);
            SDKManager.Instance.RabbitLayoutSelectCancel(new BuildingPlaceSaveData(currentLayoutBuildingData.BuildingCode,0, string.Empty, 0));

            SwitchStatus(new NormalStatus(this));
            BuildSaveData buildSaveData = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).GetBuildSaveData(currentLayoutBuildingCtrl.RefPos);
            WorldUIManager.Instance.RecoveryBuildTimeUI(buildSaveData);
        }

        /// <summary>
        /// Shared undo for a map drag. It snaps the building to its start cell, adds back the
        /// occupied footprint that was removed when dragging began, fixes block styles and ends the
        /// hints. fromParent is true only when the mode is left from WaitingToDragStatus; a null
        /// save data then skips the build time UI.
        /// </summary>
        private void CancelPlaceBuildingWithoutSwitchStatus(bool fromParent)
        {
            currentLayoutBuildingCtrl.SetPosition(initLayoutBuidlingRefPos);
            CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).AddBuildingOccupiedBlock(initLayoutBuidlingRefPos, currentLayoutBuildingData);
            ResetLayoutBlockWhenCancelPlace(currentLayoutRefPos, initLayoutBuidlingRefPos, currentLayoutBuildingData.PlaceData);
            CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment).EndLayout();

            if (fromParent)
            {
                BuildSaveData buildSaveData = CALRENOFrame.Instance.Model.GetModel<BuildModel>(ModelFlag.Build).GetBuildSaveData(currentLayoutBuildingCtrl.RefPos);
                if (buildSaveData != null)
                    WorldUIManager.Instance.RecoveryBuildTimeUI(buildSaveData);
            }
        }

        /// <summary>
        /// Taps on buildings do nothing in this mode, because picking goes through the inner
        /// states' raycasts instead.
        /// </summary>
        public override void OnClickBuilding(BaseBuildingCtrl buildingCtrl) { }

        public override bool IsCameraCanMove()
        {
            return currentStatus.IsCameraCanMove();
        }

        /// <summary>
        /// Styles every cell of the footprint at the new cell as occupied. placeData[0] and
        /// placeData[1] are the cell counts along x and y, so {2, 3} at (5, 4) covers x 5–6 and y
        /// 4–6, six cells.
        /// </summary>
        private void SetLayoutBlockWhenConfirmPlace(Vector2Int currentRefPos, int[] placeData)
        {
            EnvironmentView environmentView = CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment);
            for (int x = 0; x < placeData[0]; x++)
            {
                for (int y = 0; y < placeData[1]; y++)
                {
                    Vector2Int ref_ = new Vector2Int(currentRefPos.x + x, currentRefPos.y + y);
                    environmentView.UpdateBlockOccupiedStyle(ref_);
                }
            }
        }

        /// <summary>
        /// If the building moved, the cells it hovered over go back to buildable or occupied style
        /// according to the map save. The start footprint is then styled occupied again, because
        /// the building returns there.
        /// </summary>
        private void ResetLayoutBlockWhenCancelPlace(Vector2Int currentRefPos, Vector2Int initRefPos, int[] placeData)
        {
            EnvironmentView environmentView = CALRENOFrame.Instance.View.GetView<EnvironmentView>(ViewFlag.Environment);
            var environmentData = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment);

            if (currentRefPos != initRefPos)
                for (int x = 0; x < placeData[0]; x++)
                {
                    for (int y = 0; y < placeData[1]; y++)
                    {
                        Vector2Int ref_ = new Vector2Int(currentRefPos.x + x, currentRefPos.y + y);
                        // Cells are indexed row by row, so with a map width of 20 the cell (3, 2)
                        // is index 3 + 2 × 20 = 43.
                        var index = ref_.x + ref_.y * environmentData.MapSave.Width;

                        // 如果此时 格子可建造 设置为常规状态
                        if (environmentData.MapSave.IsBlockBuildable(index))
                            environmentView.UpdateBlockBuildableStyle(ref_);
                        else
                            environmentView.UpdateBlockOccupiedStyle(ref_);
                    }
                }

            for (int x = 0; x < placeData[0]; x++)
            {
                for (int y = 0; y < placeData[1]; y++)
                {
                    Vector2Int ref_ = new Vector2Int(initRefPos.x + x, initRefPos.y + y);
                    environmentView.UpdateBlockOccupiedStyle(ref_);
                }
            }
        }

        /// <summary>
        /// Exits the old state before assigning and entering the new one, so input handlers never
        /// double up. The null check covers the first switch, made from OnEnter.
        /// </summary>
        private void SwitchStatus(InnerStatus status)
        {
            currentStatus?.OnExit();
            currentStatus = status;
            currentStatus.OnEnter();
        }
    }
}
