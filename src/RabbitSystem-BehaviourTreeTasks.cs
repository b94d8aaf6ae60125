/*
 * Behavior Designer tasks that move a Rabbit between buildings, reserve stock amounts, hand the
 * carried item to a facility, a shelf or the truck, and branch on model state. Every task reads
 * its rabbit through a SharedRabbit. The tasks pass data through that rabbit's fields: check
 * composites set ItemCarried and MoveTargetFacility, reserve actions set RabbitRealCarryAmount,
 * move actions walk to MoveTargetFacility, and put actions hand over RabbitRealCarryAmount of
 * ItemCarried in OnEnd. Building controllers are found the same way each time: the
 * EnvironmentModel gives the save data's reference position, and EnvironmentManager returns the
 * BaseBuildingCtrl for that code and position.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using Framework;
using Framework.Core;
using UnityEngine;
using Data;
using MarchandiseCode;

#region BehaviorDesigner Task

/// <summary>
/// Walks the rabbit to the product place point of the building already stored in
/// MoveTargetFacility. It sets no target itself, so an earlier task, such as CheckMatExistNearby on
/// its second branch, must have filled that field.
/// </summary>
public class MoveToTargetFacilityProductPoint : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    /// <summary>
    /// True only between OnStart and OnEnd, so OnPause snaps the rabbit only when a pause
    /// interrupted an active move, not when the tree resumes around an idle task.
    /// </summary>
    private bool isActionRunning = false;
    public override void OnStart()
    {
        isActionRunning = true;
        // The controller lookup needs both the building code and the reference position, so the
        // same save data yields the same BaseBuildingCtrl here and in OnPause.
        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
        Rabbit.Value.MoveToDestination(ctr.GetProductPlacePoint());
    }

    public override TaskStatus OnUpdate()
    {
        // Success comes on the first update after IsMoving drops to false; until then the tree
        // stays on this node.
        if (!Rabbit.Value.IsMoving)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        // 恢复运行时，将兔子的位置重置到目的地
        if (!paused && isActionRunning)
        {
            // On resume the move is not restarted; the rabbit is placed at the destination
            // directly, so the next OnUpdate sees it not moving and the task succeeds.
            Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
            BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
            Rabbit.Value.transform.position = ctr.GetProductPlacePoint();
        }
    }
}

/// <summary>
/// Same move pattern, but it first overwrites MoveTargetFacility with the first building returned
/// for the fixed code, so OnPause and later tasks resolve that same building.
/// </summary>
public class MoveToStoreHouseProductPt : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning = false;

    public override void OnStart()
    {
        isActionRunning = true;

        // Only index 0 is used, so the list must hold at least one entry; an empty list makes the
        // indexer throw before any move starts.
        List<BuildingPlaceSaveData> targetDatas = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F206");

        Rabbit.Value.MoveTargetFacility = targetDatas[0];
        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
        Rabbit.Value.MoveToDestination(ctr.GetProductPlacePoint());
    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsMoving)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        // 恢复运行时，将兔子的位置重置到目的地
        if (!paused && isActionRunning)
        {
            Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
            BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
            Rabbit.Value.transform.position = ctr.GetProductPlacePoint();
        }
    }
}

/// <summary>
/// Points MoveTargetFacility at the rabbit's own FacilityBelongTo before moving, so the resume snap
/// in OnPause, which reads MoveTargetFacility, targets the same building.
/// </summary>
public class MoveToTruckPoint : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning = false;

    public override void OnStart()
    {
        isActionRunning = true;

        Rabbit.Value.MoveTargetFacility = Rabbit.Value.FacilityBelongTo;
        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
        Rabbit.Value.MoveToDestination(ctr.GetProductPlacePoint());
    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsMoving)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        // 恢复运行时，将兔子的位置重置到目的地
        if (!paused && isActionRunning)
        {
            Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
            BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
            Rabbit.Value.transform.position = ctr.GetProductPlacePoint();
        }
    }
}

/// <summary>
/// Plays the place animation facing the material heap of the rabbit's own facility. Only when the
/// task ends does it add the reserved amount of ItemCarried to that facility through
/// ProductionSystem.
/// </summary>
public class PutMatToFacility : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning = false;

    public override void OnStart()
    {
        isActionRunning = true;

        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.FacilityBelongTo);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.FacilityBelongTo.BuildingCode, position);
        // The heap point depends on the carried item code, so ItemCarried must already name the
        // material being delivered.
        Rabbit.Value.RabbitTurnToTargetPoint(ctr.GetMaterialHeapPoint(Rabbit.Value.ItemCarried));
        Rabbit.Value.SetPlaceItemAnim();
    }

    public override TaskStatus OnUpdate()
    {
        // The task lasts as long as IsPlayingPlaceItemAnim stays true after SetPlaceItemAnim; the
        // delivery itself waits for OnEnd.
        if (!Rabbit.Value.IsPlayingPlaceItemAnim)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        // The amount added is RabbitRealCarryAmount from the reserve step, not RabbitCarryAmount,
        // so a partial load of 3 with a capacity of 5 adds 3.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<ProductionSystem>(SystemFlag.Production).AddMaterialsToFacility(Rabbit.Value.FacilityBelongTo, Rabbit.Value.ItemCarried, Rabbit.Value.RabbitRealCarryAmount);
        // After the transfer, the animation layer goes back to normal and the carried object is
        // recycled, so the rabbit shows no item for the next task.
        Rabbit.Value.SetRbbitAnimLayerNormal();
        Rabbit.Value.RecycleRabbitCarriedItemObj();
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        // On resume, the layer for the carried product is set again before the place animation
        // restarts, so the animation replays with the item held; the transfer still waits for
        // OnEnd.
        if (!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPlaceItemAnim();
        }
    }
}

/// <summary>
/// Same put pattern aimed at the first building for the fixed code. OnEnd passes ItemCarried and
/// RabbitRealCarryAmount to PlayerSystem for the shelf.
/// </summary>
public class PutProductToStoreHouse : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning = false;

    public override void OnStart()
    {
        isActionRunning = true;

        List<BuildingPlaceSaveData> targetDatas = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetTargetBuildData("F206");

        // Repeats the lookup from MoveToStoreHouseProductPt and keeps only index 0, so an empty
        // list throws here as well.
        Rabbit.Value.MoveTargetFacility = targetDatas[0];
        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
        Rabbit.Value.RabbitTurnToTargetPoint(ctr.GetMaterialHeapPoint(""));
        Rabbit.Value.SetPlaceItemAnim();
    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsPlayingPlaceItemAnim)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).RabbitPutProductToStoreHouseShelf(Rabbit.Value.ItemCarried, Rabbit.Value.RabbitRealCarryAmount);
        Rabbit.Value.SetRbbitAnimLayerNormal();
        Rabbit.Value.RecycleRabbitCarriedItemObj();
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        if (!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPlaceItemAnim();
        }
    }
}

/// <summary>
/// Puts the load onto the truck: it faces the product shelf point of FacilityBelongTo, and on end
/// it hands ItemCarried and RabbitRealCarryAmount to TruckSystem.
/// </summary>
public class PutProductToTruck : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    private bool isActionRunning = false;

    public override void OnStart()
    {
        isActionRunning = true;

        Rabbit.Value.MoveTargetFacility = Rabbit.Value.FacilityBelongTo;
        Vector2Int position = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<EnvironmentModel>(ModelFlag.Environment).GetBuildingRefPos(Rabbit.Value.MoveTargetFacility);
        BaseBuildingCtrl ctr = Singleton<EnvironmentManager>.Instance.GetBuildingCtrl(Rabbit.Value.MoveTargetFacility.BuildingCode, position);
        Rabbit.Value.RabbitTurnToTargetPoint(ctr.GetProductShelfPoint());
        Rabbit.Value.SetPlaceItemAnim();
    }

    public override TaskStatus OnUpdate()
    {
        if (!Rabbit.Value.IsPlayingPlaceItemAnim)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        // TruckRabbitReserveProduct stored the same loadAmount in RabbitRealCarryAmount, so this
        // call passes exactly the amount reserved there.
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<TruckSystem>(SystemFlag.Truck).AddProductToTruck(Rabbit.Value.ItemCarried, Rabbit.Value.RabbitRealCarryAmount);
        Rabbit.Value.SetRbbitAnimLayerNormal();
        Rabbit.Value.RecycleRabbitCarriedItemObj();
        isActionRunning = false;
    }

    public override void OnPause(bool paused)
    {
        if (!paused && isActionRunning)
        {
            Rabbit.Value.SetRabbitAnimLayerByProduct(Rabbit.Value.ItemCarried);
            Rabbit.Value.SetPlaceItemAnim();
        }
    }
}

/// <summary>
/// Reserves product at the rabbit's own facility, capped by what the rabbit can carry. It records
/// the capped amount in RabbitRealCarryAmount for the later put task, and does all its work in
/// OnStart.
/// </summary>
public class ReserveSelfFacilityProduct : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        int realAmount = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFacilityProductRealAmount(Rabbit.Value.FacilityBelongTo);
        // Takes the smaller of stock and carry capacity: with capacity 5, stock 8 gives 5 and
        // stock 3 gives 3; stock 0 gives a zero reservation.
        int exeuteAmount = realAmount >= Rabbit.Value.RabbitCarryAmount ? Rabbit.Value.RabbitCarryAmount : realAmount;
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ReserveFacilityItem(Rabbit.Value.FacilityBelongTo, exeuteAmount);
        Rabbit.Value.RabbitRealCarryAmount = exeuteAmount;
    }
}

/// <summary>
/// Reserves ItemCarried from storehouse stock, so ItemCarried must already be set, for example by
/// CheckMatExistNearby.
/// </summary>
public class ReserverStoreHouseMat : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        int realAmount = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetStoreHouseProductRealAmount(Rabbit.Value.ItemCarried);
        // Same cap as the facility reserve: capacity 5 with 2 in stock reserves 2.
        int exeuteAmount = realAmount >= Rabbit.Value.RabbitCarryAmount ? Rabbit.Value.RabbitCarryAmount : realAmount;
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ReserveStoreHouseItem(Rabbit.Value.ItemCarried, exeuteAmount);
        Rabbit.Value.RabbitRealCarryAmount = exeuteAmount;
    }
}

/// <summary>
/// Reserves from MoveTargetFacility rather than the own facility; CheckMatExistNearby fills that
/// field when it picks its second child.
/// </summary>
public class ReserveFacilityMat : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        int realAmount = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetFacilityProductRealAmount(Rabbit.Value.MoveTargetFacility);
        int exeuteAmount = realAmount >= Rabbit.Value.RabbitCarryAmount ? Rabbit.Value.RabbitCarryAmount : realAmount;
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<PlayerSystem>(SystemFlag.Player).ReserveFacilityItem(Rabbit.Value.MoveTargetFacility, exeuteAmount);
        Rabbit.Value.RabbitRealCarryAmount = exeuteAmount;
    }
}

/// <summary>
/// Hands this rabbit to RabbitSystem, which acts on this one worker.
/// </summary>
public class RabbitShowLackMatAction : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).RabbitShowLackMatAction(Rabbit.Value);
    }
}

/// <summary>
/// Follow-up to the lack action, likewise delegated to RabbitSystem with this rabbit.
/// </summary>
public class RabbitAfterLackMatAction : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        SingletonDontDestroy<CALRENOFrame>.Instance.System.GetSystem<RabbitSystem>(SystemFlag.Rabbit).RabbitAfterLackMatAction(Rabbit.Value);
    }
}

/// <summary>
/// Chooses what the truck rabbit will load and reserves it on both the storehouse side and the
/// truck side in one step.
/// </summary>
public class TruckRabbitReserveProduct : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;

    public override void OnStart()
    {
        int capcityRemain = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<TruckModel>(ModelFlag.Truck).CapcityRemain;
        PlayerModel playerModel = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player);
        string targetProductCode;
        int targetProductRealAmount;
        // Passes the carry capacity to PlayerModel, which returns the most expensive storehouse
        // product's code and real amount through the out parameters.
        playerModel.GetStoreHouseMostExpensiveProduct(Rabbit.Value.RabbitCarryAmount, out targetProductCode, out targetProductRealAmount);
        // Two caps apply in order: first carry capacity, then truck space. With capacity 5, 12 in
        // stock and 2 space left, tripAmount is 5 and loadAmount is 2; with 3 in stock and 10
        // space, both are 3.
        int tripAmount = targetProductRealAmount >= Rabbit.Value.RabbitCarryAmount ? Rabbit.Value.RabbitCarryAmount : targetProductRealAmount;
        int loadAmount = capcityRemain >= tripAmount ? tripAmount : capcityRemain;
        Rabbit.Value.ItemCarried = targetProductCode;
        Rabbit.Value.RabbitRealCarryAmount = loadAmount;
        // Reserving the same code and amount on both sides keeps the counts matched, and
        // PutProductToTruck later delivers this same loadAmount.
        playerModel.ReserveStoreHouseItem(targetProductCode, loadAmount);
        SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<TruckModel>(ModelFlag.Truck).ReserveProductToTruck(targetProductCode, loadAmount);
    }
}
/// <summary>
/// Ends the truck rabbit's work, then decides its status from IsRabbitWorking.
/// </summary>
public class TruckRabbitRecycleLogic : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public SharedRabbit Rabbit;
    TruckRabbit _truckRabbit;
    public override void OnStart()
    {
        // The cast requires the shared rabbit to be a TruckRabbit; any other Rabbit throws
        // InvalidCastException here.
        _truckRabbit = (TruckRabbit)Rabbit.Value;
        _truckRabbit.SetRabbitEndWorking();
    }
    public override TaskStatus OnUpdate()
    {
        // The task stays Running while IsRabbitWorking is false and succeeds once it reads true,
        // so the branch waits until something outside this task sets the flag.
        if (_truckRabbit.IsRabbitWorking == false)
        {
            return TaskStatus.Running;
        }
        return TaskStatus.Success;
    }
    public override void OnEnd()
    {

    }
}
/// <summary>
/// Two-child branch: the first child runs when IsFacilityProductKeep is true for the own facility,
/// the second otherwise; one child runs per start.
/// </summary>
public class CheckProductRemain : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    public SharedRabbit Rabbit;

    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        // Two children match the two index values OnStart can pick.
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        // The decision is taken once in OnStart, so later model changes do not switch branches
        // while the chosen child runs.
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsFacilityProductKeep(Rabbit.Value.FacilityBelongTo) ? 0 : 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        // Any child status, success or failure, marks the branch done, so CanExecute turns false
        // and the composite stops after that one child.
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}
/// <summary>
/// The index is inverted compared with the other checks: a full truck picks the second child, and a
/// truck with space picks the first.
/// </summary>
public class CheckTruckCapcityRemain : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<TruckModel>(ModelFlag.Truck).IsTruckRealFull ? 1 : 0;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}

/// <summary>
/// Picks the first child when the own facility has reached its maximum product amount, the second
/// otherwise.
/// </summary>
public class CheckProductKeep : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    public SharedRabbit Rabbit;

    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsFacilityReachMaxProductAmount(Rabbit.Value.FacilityBelongTo) ? 0 : 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}

/// <summary>
/// Needs no rabbit: the choice reads only IsStoreHouseProductRemain, first child when it is true.
/// </summary>
public class CheckStoreHouseProductRemain : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).IsStoreHouseProductRemain() ? 0 : 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}

/// <summary>
/// Picks the first child when ProductionModel reports that the own facility keeps its maximum
/// material, the second when it still needs material.
/// </summary>
public class CheckFacilityNeedMat : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    public SharedRabbit Rabbit;

    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).IsFacilityKeepMaxMat(Rabbit.Value.FacilityBelongTo) ? 0 : 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}
/// <summary>
/// Also writes rabbit fields: ItemCarried gets the material the own facility needs, and on the
/// second branch MoveTargetFacility gets the nearby building that holds it.
/// </summary>
public class CheckMatExistNearby : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    public SharedRabbit Rabbit;

    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        // ItemCarried is set before the search because the nearby lookup is keyed by that code;
        // later reserve and put tasks read the same field.
        Rabbit.Value.ItemCarried = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<ProductionModel>(ModelFlag.Production).GetFacilityNeededMatCode(Rabbit.Value.FacilityBelongTo);
        BuildingPlaceSaveData nearByBuilding;
        // A true result selects child 0 and leaves MoveTargetFacility untouched; a false result
        // means nearByBuilding holds the facility to visit on child 1.
        bool useStoreHouse = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).GetNearbyFacilityContainItem(Rabbit.Value.ItemCarried, Rabbit.Value.FacilityBelongTo, out nearByBuilding);
        if (useStoreHouse)
        {
            currentChildIndex = 0;
            return;
        }
        Rabbit.Value.MoveTargetFacility = nearByBuilding;
        currentChildIndex = 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}

/// <summary>
/// Picks the first child when the storehouse holds ItemCarried, the second otherwise, reading the
/// code that CheckMatExistNearby wrote.
/// </summary>
public class CheckMatExistStoreHouse : global::BehaviorDesigner.Runtime.Tasks.Composite
{
    public SharedRabbit Rabbit;

    private int currentChildIndex = 0;
    private bool isChildExecuted = false;

    public override int MaxChildren()
    {
        return 2;
    }

    public override void OnStart()
    {
        isChildExecuted = false;
        currentChildIndex = SingletonDontDestroy<CALRENOFrame>.Instance.Model.GetModel<PlayerModel>(ModelFlag.Player).StoreHouseContainItem(Rabbit.Value.ItemCarried) ? 0 : 1;
    }

    public override int CurrentChildIndex()
    {
        return currentChildIndex;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        isChildExecuted = true;
    }

    public override bool CanExecute()
    {
        // Only execute the child if we haven't executed one yet.
        return !isChildExecuted;
    }
}

/// <summary>
/// Lets the tree hold a Rabbit as a shared variable; the implicit operator wraps a bare Rabbit in a
/// new SharedRabbit so it can be assigned directly.
/// </summary>
public class SharedRabbit : BehaviorDesigner.Runtime.SharedVariable<Rabbit>
{
    public static implicit operator SharedRabbit(Rabbit value) { return new SharedRabbit { Value = value }; }
}

/// <summary>
/// Succeeds once Seconds of accumulated frame time have passed since the task started.
/// </summary>
public class WaitForSeconds : global::BehaviorDesigner.Runtime.Tasks.Action
{
    public float Seconds;

    private float counter;

    public override void OnStart()
    {
        // Reset here and on behavior restart, so a reused task never carries time over from an
        // earlier run.
        counter = 0;
    }

    public override void OnBehaviorRestart()
    {
        counter = 0;
    }

    public override TaskStatus OnUpdate()
    {
        // Each frame adds Time.deltaTime. With Seconds at 1.5 and frames of 0.5, the totals are
        // 0.5, 1.0 and 1.5, and the third update returns Success. Seconds of 0 or less succeed on
        // the first update.
        counter += Time.deltaTime;
        if (counter < Seconds)
        {
            return TaskStatus.Running;
        }
        return TaskStatus.Success;
    }
}

#endregion
