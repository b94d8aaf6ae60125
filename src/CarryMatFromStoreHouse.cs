/*
 * Behavior Designer action in which the shared rabbit takes its carried item from a storehouse
 * building. OnStart picks the first building returned for a fixed building code, stores it in
 * MoveTargetFacility, turns the rabbit to its product shelf and starts the pick animation.
 * OnUpdate returns Running while that animation plays. OnEnd deducts RabbitRealCarryAmount of
 * ItemCarried through the storehouse-specific call and shows the item. isActionRunning lets
 * OnPause restart the animation after a resume.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Framework.Core;
using Core = Framework.Core;

public class CarryMatFromStoreHouse : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning;
    public override void OnStart()
	{
        isActionRunning = true;
        EnvironmentModel model = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment);
        // Only the first matching building is used; an empty result makes the [0] index throw.
        var storeHouseList = model.GetTargetBuildData("F206");
        // Storing the building on the rabbit lets the shelf lookup below use it.
        Rabbit.Value.MoveTargetFacility = storeHouseList[0];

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
        // Here the deduction is by item code from the storehouse, rather than from a facility
        // record as in the facility variants.
        SingletonDontDestroy<Core.CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(Core.SystemFlag.Player).ReduceProductFromStoreHouse(Rabbit.Value.ItemCarried, Rabbit.Value.RabbitRealCarryAmount);
        Rabbit.Value.ShowRabbitCarriedItemObj();
        isActionRunning = false;
    }
    public override void OnPause(bool paused)
    {
        // A resume during this action reapplies the layer and restarts the pick animation that
        // OnUpdate waits on.
        if(!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPickItemAnim();
        }
    }

}
