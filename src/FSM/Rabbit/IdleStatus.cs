/*
 * A rabbit state with no behaviour on entry, exit or update. MoveStatus switches to it when a move
 * finishes or is ended.
 */
using Framework.FSM;

namespace FSM.Rabbit
{
    public class IdleStatus : Status
    {
        public IdleStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void Update(float deltaTime)
        {
        }

        public override void OnEnter(params object[] args)
        {
        }

        public override void OnExit()
        {
        }
    }
}
