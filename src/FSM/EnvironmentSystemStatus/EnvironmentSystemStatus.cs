/*
 * Base for environment system states, each deciding what a building click does and whether the
 * camera may move; NormalStatus shows the building's info and does no per-frame work.
 */
using Framework;
using Framework.FSM;

namespace FSM.EnvironmentSystemStatus
{
    public abstract class EnvironmentSystemStatus : Status
    {
        public abstract void OnClickBuilding(BaseBuildingCtrl buildingCtrl);

        public abstract bool IsCameraCanMove();

        protected EnvironmentSystemStatus(IFSM fsm) : base(fsm)
        {
        }
    }

    public class NormalStatus : EnvironmentSystemStatus
    {
        public NormalStatus(IFSM fsm) : base(fsm)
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

        public override void OnClickBuilding(BaseBuildingCtrl buildingCtrl)
        {
            buildingCtrl.ShowInfoWhenNormal();
        }

        /// <summary>
        /// Always true, so in this state nothing blocks camera panning.
        /// </summary>
        public override bool IsCameraCanMove()
        {
            return true;
        }
    }
}
