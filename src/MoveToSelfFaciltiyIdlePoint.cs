/*
 * Behavior Designer action that walks the shared rabbit to its own facility's idle point and
 * switches it to the idle animation when the action ends. OnStart finds the building control from
 * the facility's reference position and code and starts the move. OnUpdate returns Success once
 * IsMoving is false. If the tree resumes mid-action, OnPause places the rabbit directly on the
 * idle point rather than walking there.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Core = Framework.Core;

public class MoveToSelfFaciltiyIdlePoint : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;
    private bool isActionRunning;
    public override void OnStart()
    {
        isActionRunning = true;
        UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
        BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, refPos);
        // The target comes from FacilityBelongTo, so the rabbit must already be assigned to a
        // facility.
        Rabbit.Value.MoveToDestination(tmpCtrl.GetRabbitIdlePoint());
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

    public override void OnPause(bool paused)
    {
        // Resuming sets the transform straight to the idle point, computed again from the current
        // building data.
        if(!paused && isActionRunning)
        {
            UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
            BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, refPos);
            Rabbit.Value.transform.position = tmpCtrl.GetRabbitIdlePoint();
            
        }
    }

	public override void OnEnd()
    {
        // This is the only move task shown here that changes the animation in OnEnd; it sets the
        // idle animation before clearing the flag.
        Rabbit.Value.SetIdleAnim();
        isActionRunning = false;
    }
}
