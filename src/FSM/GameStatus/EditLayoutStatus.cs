/*
 * A game state for rearranging the layout. On entry the camera enters edit mode and the system
 * flagged Build is paused; on exit both are undone in the same order. Update does nothing.
 */
using Framework;
using Framework.Core;
using Framework.FSM;

namespace FSM.GameStatus
{
    public class EditLayoutStatus : GameStatus
    {
        public EditLayoutStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void Update(float deltaTime)
        {
        }

        public override void OnEnter(params object[] args)
        {
            SingletonDontDestroy<CameraController>.Instance.StartEditLayout();
            SingletonDontDestroy<CALRENOFrame>.Instance.System.PauseSystem(SystemFlag.Build);
        }

        public override void OnExit()
        {
            SingletonDontDestroy<CameraController>.Instance.EndEditLayout();
            SingletonDontDestroy<CALRENOFrame>.Instance.System.ResumeSystem(SystemFlag.Build);
        }
    }
}
