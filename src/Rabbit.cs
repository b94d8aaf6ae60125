/*
 * Worker character that pairs a behaviour tree with a small state machine of idle, path-move and
 * straight-move states, ticked every frame from Update. Other code calls into it to move, drive
 * animator triggers, the run bool and the layer float, and show or recycle the item model it
 * carries. The pick and place flags are raised when their trigger is set and cleared by animation
 * events forwarded from RabbitAnimEventReciever.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Data;
using Framework;
using Framework.Core;
using Sirenix.OdinInspector;
using UnityEngine;


public class Rabbit : SerializedMonoBehaviour, Framework.FSM.IFSM
{
    /// <summary>
    /// Parameter hashes are computed once, so animator calls skip string lookups.
    /// </summary>
    private static readonly int IsRunning = Animator.StringToHash("IsRunning");
    private static readonly int Layer = Animator.StringToHash("Layer");
    private static readonly int PickItem = Animator.StringToHash("PickItem");
    private static readonly int PlaceItem = Animator.StringToHash("PlaceItem");
    private static readonly int LackMatTrigger = Animator.StringToHash("LackMatTrigger");
    private static readonly int IdleTrigger = Animator.StringToHash("IdleTrigger");

    /// <summary>
    /// Keyed by a product's RabbitPickAnimLayer, the same value fed to the animator Layer float, so
    /// every layer a carried product uses needs an entry here.
    /// </summary>
    public Dictionary<int, Transform> AllProductCarryPoints;

    #region Variables for Behaviour Wizard

    /// <summary>
    /// Public state for other code; within this class only ItemCarried is used, and only read.
    /// </summary>
    [HideInInspector] public BuildingPlaceSaveData MoveTargetFacility;
    [HideInInspector] public string ItemCarried;
    [HideInInspector] public int RabbitRealCarryAmount = 0;

    [HideInInspector] public bool IsMoving = false;

    public bool IsPlayingPickItemAnim { get; private set; }
    public bool IsPlayingPlaceItemAnim { get; private set; }

    public BuildingPlaceSaveData FacilityBelongTo { get; private set; } = null;

    public int RabbitCarryAmount { get; private set; }

    #endregion

    private ItemBaseCtrl CarriedItemObj;

    public Transform bubblePt;


    /// <summary>
    /// 兔子的逻辑AI树
    /// </summary>
    private BehaviorTree _behaviorTree;

    /// <summary>
    /// 移动速度
    /// </summary>
    public float MoveSpeed;

    private Animator m_Animator;
    
    #region FSM

    public FSM.Rabbit.IdleStatus IdleStatus { get; private set; }
    public FSM.Rabbit.MoveStatus MoveStatus { get; private set; }
    public MoveStraightStatus MoveStraightStatus { get; private set; }
    
    private Framework.FSM.Status currentStatus;

    private void InitStatus()
    {
        IdleStatus = new FSM.Rabbit.IdleStatus(this);
        MoveStatus = new FSM.Rabbit.MoveStatus(this);
        MoveStraightStatus = new MoveStraightStatus(this);
    }

    public void FSMUpdate(float deltaTime)
    {
        // Nothing runs until RabbitStart selects the first state, because currentStatus starts
        // null.
        currentStatus?.Update(deltaTime);
    }

    /// <summary>
    /// 转换动作状态
    /// </summary>
    /// <param name="status">状态实例</param>
    /// <param name="args">可变参数</param>
    public void SwitchStatus(Framework.FSM.Status status, params object[] args)
    {
        // OnExit always runs before OnEnter, even when switching to the state that is already
        // active. args is accepted but not passed on.
        currentStatus?.OnExit();
        currentStatus = status;
        currentStatus?.OnEnter();
    }
    #endregion
    
    

    private void Awake()
    {
        _behaviorTree = GetComponent<BehaviorTree>();

        // Publishes this rabbit to the tree's "Rabbit" shared variable so the tree's tasks can
        // reach it.
        _behaviorTree.SetVariable("Rabbit", (SharedRabbit)this);

        // Requires a child named Model that carries the Animator; otherwise Find returns null and
        // this line throws.
        m_Animator = transform.Find("Model").GetComponent<Animator>();
        
        InitStatus();
    }

    private void Update()
    {
        FSMUpdate(Time.deltaTime);
    }

    /// <summary>
    /// 兔子的工作入口
    /// </summary>
    public void RabbitStart()
    {
        // The state machine gets an active state before the behaviour tree is enabled.
        SwitchStatus(IdleStatus);
        
        EnableBehaviourAI();
    }
    
    /// <summary>
    /// 直接让兔子看向目标点——并不是插值过渡，不存在一个旋转过程
    /// </summary>
    public void RabbitTurnToTargetPoint(Vector3 targetPoint)
    {
        // Uses the rabbit's own height for the target, so it turns only around the vertical axis.
        transform.LookAt(new Vector3(targetPoint.x, transform.position.y, targetPoint.z));
    }




    /// <summary>
    /// 兔子从属于设施
    /// </summary>
    public void SetRabbitFacilityBelongTo(BuildingPlaceSaveData faicilityBelongTo)
    {
        FacilityBelongTo = faicilityBelongTo;
    }

    /// <summary>
    /// 行为树启动
    /// </summary>
    public void EnableBehaviourAI()
    {
        _behaviorTree.EnableBehavior();
    }

    public void SetPauseWhenDisable(bool pause)
    {
        _behaviorTree.PauseWhenDisabled = pause;
    }

    public void SetStartWhenEnable(bool isEnable)
    {
        _behaviorTree.StartWhenEnabled = isEnable;
    }
    
    /// <summary>
    /// 让兔子结束Move状态
    /// </summary>
    public void EndMoveStatus()
    {
        // Only the path-following state is ended; a straight move is left running.
        if (currentStatus is FSM.Rabbit.MoveStatus moveStatus)
        {
            moveStatus.EndMoveStatus();
        }
    }
    
    /// <summary>
    /// 设置Move状态并移动
    /// </summary>
    public void MoveToDestination(Vector3 destination)
    {
        // The destination is set before the switch, so it is already in place when OnEnter runs.
        MoveStatus.SetModeDestination(destination);
        SwitchStatus(MoveStatus);
    }
    
    public void MoveStraightToDestination(Vector3 destination)
    {
        MoveStraightStatus.SetModeDestination(destination);
        SwitchStatus(MoveStraightStatus);
    }

    public void SetLackMatIdleAnim()
    {
        m_Animator.SetTrigger(LackMatTrigger);
    }

    public void SetRunAnim()
    {
        m_Animator.SetBool(IsRunning, true);
    }

    public void EndRunAnim()
    {
        m_Animator.SetBool(IsRunning, false);
    }

    public void SetIdleAnim()
    {
        m_Animator.SetTrigger(IdleTrigger);
    }

    public void SetPickItemAnim()
    {
        m_Animator.SetTrigger(PickItem);
        // Stays true until the animation event calls OnPickItemAnimOver, so callers can poll it to
        // wait for the pick to finish.
        IsPlayingPickItemAnim = true;
    }

    public void OnPickItemAnimOver()
    {
        IsPlayingPickItemAnim = false;
    }

    public void SetPlaceItemAnim()
    {
        m_Animator.SetTrigger(PlaceItem);
        IsPlayingPlaceItemAnim = true;
    }

    public void OnPlaceItemAnimOver()
    {
        IsPlayingPlaceItemAnim = false;
    }

    public void SetRabbitCarryAmount(int value)
    {
        RabbitCarryAmount = value;
    }

    public void SetRabbitAnimLayerByProduct(string productCode)
    {
        ProductData productData = DataManager.Instance.GetProductData(productCode);
        m_Animator.SetFloat(Layer, productData.RabbitPickAnimLayer);
    }


    public void ShowRabbitCarriedItemObj()
    {
        ProductData productData = DataManager.Instance.GetProductData(ItemCarried);
        CarriedItem itemCarried =
            (CarriedItem) Singleton<FactoryManager>.Instance.ItemFactory.GetInstance(ItemCarried);
        // Parented to the carry point for the product's animation layer and reset to identity, so
        // the item sits exactly on that point.
        itemCarried.transform.SetParent(AllProductCarryPoints[productData.RabbitPickAnimLayer]);
        itemCarried.transform.localPosition = Vector3.zero;
        itemCarried.transform.localRotation = Quaternion.identity;
        itemCarried.transform.localScale = Vector3.one;

        itemCarried.SetBeCarried();

        CarriedItemObj = itemCarried;
    }

    public void RecycleRabbitCarriedItemObj()
    {
        // Recycled under the ItemCarried code, so ItemCarried must still name the item shown by
        // ShowRabbitCarriedItemObj. This requires a prior show, or CarriedItemObj is null here.
        Singleton<FactoryManager>.Instance.ItemFactory.RecycleInstance(ItemCarried, CarriedItemObj);
        // World rotation and scale are reset after the object is handed back, so a reused instance
        // does not keep the carry pose.
        CarriedItemObj.transform.rotation = Quaternion.identity;
        CarriedItemObj.transform.localScale = Vector3.one;


        CarriedItemObj = null;
    }

    public void SetRbbitAnimLayerNormal()
    {
        m_Animator.SetFloat(Layer, 0f);
    }

    private void OnDrawGizmos()
    {
        if (currentStatus is FSM.Rabbit.MoveStatus moveStatus)
        {
            // While following a path, each path point is drawn as a translucent sphere in the
            // editor.
            if (moveStatus.Path is {Length: > 0})
            {
                for (int i = 0; i < moveStatus.Path.Length; i++)
                {
                    Gizmos.color = new Color(0.3f, 0.5f, 0.2f, 0.5f);
                    Gizmos.DrawSphere(moveStatus.Path[i], 0.2f);
                }
            }
        }
    }

    #region Bubble Logic

    /// <summary>
    /// Virtual so that TruckRabbit can show a fixed sprite instead of the carried item.
    /// </summary>
    public virtual void ShowLackMatBubble()
    {
        WorldUIManager.Instance.ShowLackMatBubbleForRabbit(this, ItemCarried);
    }

    public void HideLackMatBubble()
    {
        WorldUIManager.Instance.HideLackMatBubbleForRabbit(this);
    }

    #endregion
}
