/*
 * One-finger touch state. On entry it records the first touch and its start time, fills the shared
 * InputData and broadcasts SingleTouchDown. While the finger stays down, InputUpdate copies its
 * position and move delta each frame. On release or cancel it may broadcast SingleTouchClick,
 * always broadcasts SingleTouchUp and returns to the no-input state. A second finger beginning
 * switches to the double-touch state.
 */
using System;
using Framework.FSM;
using UnityEngine;

namespace Framework.FSM
{
    public class SingleTouchStatus : InputStatus
    {
        private Touch startTouch;
        private DateTime startDateTime;
        public SingleTouchStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void OnEnter(params object[] args)
        {
            startTouch = Input.GetTouch(0);
            TouchInput.InputData.isAnyInput = true;
            TouchInput.InputData.TouchesPosition[0] = startTouch.position;
            TouchInput.InputData.MoveDeltas[0] = startTouch.deltaPosition;
            startDateTime = DateTime.Now;
            TouchInput.InputData.DoubleTouchDelta = 0;
            TouchInput.InputData.IsPointerOverUI = TouchInput.IsPointerOverGameObject();
            InputEventManager.BroadcastEvent(InputEventEnum.SingleTouchDown, new[] { startTouch });
        }

        public override void OnExit()
        {

        }

        public override void InputUpdate(float deltaTime, InputData data)
        {
            var touches = Input.touches;
            if (touches.Length == 1)
            {
                var curTouch = touches[0];
                if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled)
                {
                    var d = DateTime.Now - startDateTime;
                    // A click needs a press shorter than 500 ms, measured with DateTime.Now, and a
                    // travel under 50 pixels, since 2500 is 50 squared. For example, moving from
                    // (100,100) to (130,140) gives a squared distance of exactly 2500, so no click
                    // is sent.
                    if (d.TotalMilliseconds < 500)
                    {
                        if ((curTouch.position - startTouch.position).sqrMagnitude < 2500f)
                        {
                            InputEventManager.BroadcastEvent(InputEventEnum.SingleTouchClick, new[] { curTouch });
                        }
                    }
                    InputEventManager.BroadcastEvent(InputEventEnum.SingleTouchUp, new[] { curTouch });
                    TouchInput.SwitchStatus(TouchInput.NoInputStatus);
                }
                else
                {
                    data.TouchesPosition[0] = curTouch.position;
                    data.MoveDeltas[0] = curTouch.deltaPosition;
                }
                TouchInput.InputData.IsPointerOverUI = TouchInput.IsPointerOverGameObject();
            }
            else
            {
                // Any other touch count, unless a second touch just began, leaves both the state
                // and InputData unchanged.
                if (touches.Length == 2 && touches[1].phase == TouchPhase.Began)
                {
                    TouchInput.SwitchStatus(TouchInput.DoubleTouchStatus);
                }
            }
        }
    }
}
