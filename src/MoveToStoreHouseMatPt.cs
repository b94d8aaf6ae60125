/*
 * Behavior Designer action that sends the shared rabbit to a storehouse building's material
 * placement point. OnStart takes the first building returned for a fixed building code, stores it
 * as MoveTargetFacility, looks up its building control and starts the move. OnUpdate returns
 * Success once IsMoving is false. On a resume during this action, OnPause snaps the rabbit to the
 * same point, using the MoveTargetFacility stored in OnStart.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Framework.Core;
using Core = Framework.Core;

public class MoveToStoreHouseMatPt : BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;
    private bool isActionRunning;
    public override void OnStart()
    {
      
        isActionRunning = true;
        EnvironmentModel model = CALRENOFrame.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment);
        // Only the first matching building is used; an empty result makes the [0] index throw.
        var storeHouseList = model.GetTargetBuildData("F206");
        // Storing the building on the rabbit is what lets OnPause recompute the same destination
        // later.
        Rabbit.Value.MoveTargetFacility = storeHouseList[0];
        UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, refPos);
        // The material point is requested with string.Empty as the item argument, and OnPause
        // passes the same argument so both positions match.
        Rabbit.Value.MoveToDestination(tmpCtrl.GetMateritalPlacePoint(string.Empty));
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
        // Clearing the flag stops a later resume from moving the rabbit.
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        if(!paused && isActionRunning)
        {
            // This reads MoveTargetFacility again rather than searching by building code, so
            // anything that changes the field in the meantime changes where a resume places the
            // rabbit.
            UnityEngine.Vector2Int refPos = SingletonDontDestroy<Core.CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(Core.ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
            BaseBuildingCtrl tmpCtrl = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, refPos);
            Rabbit.Value.transform.position = tmpCtrl.GetMateritalPlacePoint(string.Empty);
            
        }
    }
}
