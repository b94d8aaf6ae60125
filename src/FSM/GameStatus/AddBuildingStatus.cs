/*
 * A game state that puts the camera into layout editing for as long as it is active. Entering
 * starts the camera's edit mode, exiting ends it, and it does no per-frame work.
 */
using Framework;
using Framework.FSM;

namespace FSM.GameStatus
{
    public class AddBuildingStatus : GameStatus
    {
        public AddBuildingStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void Update(float deltaTime)
        {
            
        }

        public override void OnEnter(params object[] args)
        {
            SingletonDontDestroy<CameraController>.Instance.StartEditLayout();
        }

        public override void OnExit()
        {
            SingletonDontDestroy<CameraController>.Instance.EndEditLayout();
        }
    }
}
