/*
 * Input state for two fingers. On entry it marks input active, records the starting distance
 * between the first two touches and broadcasts DoubleTouches. Each InputUpdate copies both touch
 * positions and deltas into the shared InputData and reports how far the finger distance changed
 * since the last frame. One remaining touch switches to the single-touch state, and any other
 * count switches to the no-input state.
 */
using Framework.FSM;
using UnityEngine;

namespace Framework.FSM
{
    public class DoubleTouchStatus : InputStatus
    {
        public DoubleTouchStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void OnEnter(params object[] args)
        {
            TouchInput.InputData.isAnyInput = true;
            var touches = Input.touches;
            // Needs at least two touches; the states that switch here do so only when two touches
            // are present.
            TouchInput.InputData.DoubleTouchDis = Vector2.Distance(touches[0].position, touches[1].position);
            TouchInput.InputData.DoubleTouchDelta = 0;
            InputEventManager.BroadcastEvent(InputEventEnum.DoubleTouches);
        }

        public override void OnExit()
        {
        }

        public override void InputUpdate(float deltaTime, InputData data)
        {
            var touches = Input.touches;
            switch (touches.Length)
            {
                case 1:
                    TouchInput.SwitchStatus(TouchInput.SingleTouchStatus);
                    break;
                case 2:
                    {
                        data.TouchesPosition[0] = touches[0].position;
                        data.TouchesPosition[1] = touches[1].position;
                        data.MoveDeltas[0] = touches[0].deltaPosition;
                        data.MoveDeltas[1] = touches[1].deltaPosition;
                        var newDis = Vector2.Distance(touches[0].position, touches[1].position);
                        // Positive when the fingers spread: a distance of 200 last frame and 230
                        // now gives a DoubleTouchDelta of 30, and 230 is stored for the next
                        // frame.
                        data.DoubleTouchDelta = newDis - data.DoubleTouchDis;
                        data.DoubleTouchDis = newDis;
                    }
                    break;
                default:
                    TouchInput.SwitchStatus(TouchInput.NoInputStatus);
                    break;
            }
            TouchInput.InputData.IsPointerOverUI = TouchInput.IsPointerOverGameObject();
        }
    }
}
