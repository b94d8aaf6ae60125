/*
 * Behavior Designer action in which the shared rabbit picks up its carried item from the building
 * stored in MoveTargetFacility. OnStart turns the rabbit to that building's product shelf and
 * starts the pick animation, OnUpdate returns Running until the animation stops, and OnEnd deducts
 * RabbitRealCarryAmount from that facility and shows the carried item. isActionRunning lets
 * OnPause restart the animation when the tree resumes during this action.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Core = Framework.Core;

public class CarryMatFromFacility : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning;
    public override void OnStart()
	{
        isActionRunning = true;

        // MoveTargetFacility must already be set, because the building control is found from its
        // reference position and building code.
        UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, refPos);
        Rabbit.Value.RabbitTurnToTargetPoint(tmpCtrl.GetProductShelfPoint());
        Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
        Rabbit.Value.SetPickItemAnim();
        

    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsPlayingPickItemAnim)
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
        // Stock leaves the facility when the task ends, not when the pick starts.
        SingletonDontDestroy<Core.CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(Core.SystemFlag.Player).ReduceProduct(Rabbit.Value.MoveTargetFacility, Rabbit.Value.RabbitRealCarryAmount);
        Rabbit.Value.ShowRabbitCarriedItemObj();
        isActionRunning = false;
    }
    public override void OnPause(bool paused)
    {
        // A resume during this action reapplies the animation layer and restarts the pick
        // animation that OnUpdate waits on.
        if(!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPickItemAnim();
        }
    }

}
