/*
 * Idle touch state. On entry it clears the active-input flag, the pinch delta and the over-UI flag
 * in the shared InputData. Each InputUpdate first checks whether a present touch is over UI; if
 * so, it zeroes the first move delta and stays in this state. Otherwise it switches to the
 * single-touch state for one newly begun touch, or to the double-touch state when both of two
 * touches began this frame.
 */
using Framework.FSM;
using UnityEngine;

namespace Framework.FSM
{
    public class NoInputStatus : InputStatus
    {
        public NoInputStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void OnEnter(params object[] args)
        {
            TouchInput.InputData.isAnyInput = false;
            TouchInput.InputData.DoubleTouchDelta = 0;
            TouchInput.InputData.IsPointerOverUI = false;
        }

        public override void OnExit()
        {
        }

        public override void InputUpdate(float deltaTime, InputData data)
        {
            var touches = Input.touches;
            if (touches.Length != 0)
            {
                TouchInput.InputData.IsPointerOverUI = TouchInput.IsPointerOverGameObject();
                if (TouchInput.InputData.IsPointerOverUI)
                {
                    TouchInput.InputData.MoveDeltas[0] = Vector3.zero;
                    return;
                }
                // A touch already held when this state was entered has no Began phase, so it does
                // not trigger a switch.
                if (touches.Length == 1 && touches[0].phase == TouchPhase.Began)
                {
                    TouchInput.SwitchStatus(TouchInput.SingleTouchStatus);
                    return;
                }
                else if (touches.Length == 2)
                {
                    if (touches[0].phase == TouchPhase.Began &&
                        touches[1].phase == TouchPhase.Began)
                    {
                        TouchInput.SwitchStatus(TouchInput.DoubleTouchStatus);
                        return;
                    }
                }
            }
        }
    }
}
