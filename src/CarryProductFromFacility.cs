/*
 * Behavior Designer action in which the shared rabbit collects the product of the facility it
 * belongs to. OnStart sets ItemCarried to that facility's product code, turns the rabbit to the
 * facility's product shelf and starts the pick animation. OnUpdate returns Running until the
 * animation stops. OnEnd deducts RabbitRealCarryAmount from FacilityBelongTo and shows the carried
 * item, and isActionRunning lets OnPause restart the animation after a resume.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework.Core;
using Framework;
using Core = Framework.Core;

public class CarryProductFromFacility : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning;
    public override void OnStart()
	{
        isActionRunning = true;
        // ItemCarried has to be set before SetRabbitAnimLayerByProduct, which reads it to choose
        // the animation layer.
        Rabbit.Value.ItemCarried = Rabbit.Value.FacilityBelongTo.ProductCode;
        UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
        BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, refPos);
        // The rabbit turns toward its own facility's shelf, not toward MoveTargetFacility as in
        // the material-carrying tasks.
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
        // The amount is deducted from the rabbit's own facility when the task ends.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ReduceProduct(Rabbit.Value.FacilityBelongTo, Rabbit.Value.RabbitRealCarryAmount);
        Rabbit.Value.ShowRabbitCarriedItemObj();
        isActionRunning = false;
    }
    public override void OnPause(bool paused)
    {
        // A resume during this action reapplies the layer for ItemCarried and restarts the pick
        // animation.
        if(!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPickItemAnim();
        }
    }

}
