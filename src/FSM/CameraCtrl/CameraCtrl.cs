/*
 * Camera states for the camera controller's state machine. Each frame they ignore touches over UI,
 * then handle at most one of enlarge, zoom out or single-finger drag, in that order.
 * EditLayoutStatus also lets the environment system refuse the drag.
 */
using Framework;
using Framework.Core;
using Framework.FSM;
using UnityEngine;

namespace FSM.CameraCtrl
{
    public class EditLayoutStatus : Status
    {
        private CameraController _cameraController;

        public EditLayoutStatus(IFSM fsm) : base(fsm)
        {
            // The owning state machine must be the CameraController itself, or the cast throws
            // InvalidCastException.
            _cameraController = (CameraController)fsm;
        }

        public override void Update(float deltaTime)
        {
            // Returning early keeps a touch on a UI element from also moving or zooming the
            // camera.
            if(TouchInput.Instance.InputData.IsPointerOverUI)
                return;

            // Through the else-if chain, zoom gestures take priority and a drag runs only when
            // neither is detected.
            if (TouchInput.Instance.IsTryEnlargeScreen())
            {
                _cameraController.TryEnlargeScreen(deltaTime);
            }
            else if (TouchInput.Instance.IsTryZoomOutScreen())
            {
                _cameraController.TryZoomOutScreen(deltaTime);
            }
            else if (_cameraController.IsCanMoveCameraView() && TouchInput.Instance.GetTouchCount() == 1 && 
                     CALRENOFrame.Instance.System.GetSystem<EnvironmentSystem>(SystemFlag.Environment).IsCameraCanMove())
            {
                // Panning needs exactly one touch and the environment system's consent, so the
                // current environment state can hold the camera still.
                _cameraController.MoveCameraView();
            }
        }

        public override void OnEnter(params object[] args)
        {
        }

        public override void OnExit()
        {
        }
    }

    public class NormalStatus : Status
    {
        private CameraController _cameraController;

        public NormalStatus(IFSM fsm) : base(fsm)
        {
            _cameraController = (CameraController)fsm;
        }

        public override void Update(float deltaTime)
        {
            if(TouchInput.Instance.InputData.IsPointerOverUI)
                return;
            
            if (TouchInput.Instance.IsTryEnlargeScreen())
            {
                _cameraController.TryEnlargeScreen(deltaTime);
            }
            else if (TouchInput.Instance.IsTryZoomOutScreen())
            {
                _cameraController.TryZoomOutScreen(deltaTime);
            }
            else if (_cameraController.IsCanMoveCameraView() && 
                     TouchInput.Instance.GetTouchCount() == 1)
            {
                _cameraController.MoveCameraView();
            }
        }

        public override void OnEnter(params object[] args)
        {
        }

        public override void OnExit()
        {
        }
    }
}
