/*
 * Base for touch input states. The owning machine must be a TouchInput, or the constructor cast
 * throws. Per-frame work runs in InputUpdate with the shared InputData, since Update does nothing.
 */
using Framework.FSM;
using UnityEngine;

namespace Framework.FSM
{
    public abstract class InputStatus : Status
    {
        protected TouchInput TouchInput;

        protected InputStatus(IFSM fsm) : base(fsm)
        {
            TouchInput = (TouchInput)fsm;
        }

        public abstract void InputUpdate(float deltaTime, InputData data);

        public override void Update(float deltaTime)
        {
        }
    }
}
