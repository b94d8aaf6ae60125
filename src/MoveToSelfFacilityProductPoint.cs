/*
 * Behavior Designer action that walks the shared rabbit to its own facility's product placement
 * point. OnStart finds the facility's building control from its reference position and code and
 * starts the move. OnUpdate returns Success once IsMoving is false. If the tree resumes while this
 * action is running, OnPause places the rabbit directly on the point instead of restarting the
 * walk.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Core = Framework.Core;

public class MoveToSelfFacilityProductPoint : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;
    private bool isActionRunning;
    public override void OnStart()
    {
        isActionRunning = true;
        UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
        BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, refPos);
        // Unlike the material point, the product point takes no item argument.
        Rabbit.Value.MoveToDestination(tmpCtrl.GetProductPlacePoint());
    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsMoving)
        {
            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Running;
        }
    }
    public override void OnEnd()
    {
        // Clearing the flag stops a later resume from repositioning the rabbit.
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        // Resuming sets the transform straight to the product point, computed again from the
        // current building data.
        if(!paused && isActionRunning)
        {
            UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
            BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, refPos);
            Rabbit.Value.transform.position = tmpCtrl.GetProductPlacePoint();
            
        }
    }
}
