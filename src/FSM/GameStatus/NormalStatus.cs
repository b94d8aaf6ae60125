/*
 * The default game state, in which tapping the scene selects interactive items. Entering
 * subscribes to single-touch clicks and exiting unsubscribes, so clicks are handled only while
 * this state is current. A click casts a ray into the InteractiveItem layer and offers the click
 * to each item hit until one accepts it.
 */
using Framework;
using Framework.FSM;
using UnityEngine;

namespace FSM.GameStatus
{
    /// <summary>
    /// 默认模式
    /// </summary>
    public class NormalStatus : GameStatus
    {
        public NormalStatus(IFSM fsm) : base(fsm)
        {
        }

        public override void Update(float deltaTime)
        {
        }

        public override void OnEnter(params object[] args)
        {
            InputEventManager.RegisterEvent(InputEventEnum.SingleTouchClick, OnSingleTouchClick);
        }

        public override void OnExit()
        {
            InputEventManager.UnregisterEvent(InputEventEnum.SingleTouchClick, OnSingleTouchClick);
        }

        private void OnSingleTouchClick(Touch[] touches)
        {
            // Only the first touch of the click is used.
            ProcessClickBuilding(touches[0]);
        }

        protected void ProcessClickBuilding(Touch touch)
        {
            // Taps that land on UI never reach scene items.
            if (SingletonDontDestroy<TouchInput>.Instance.InputData.IsPointerOverUI)
            {
                return;
            }

            // The ray starts at the touch's world point and runs along the camera's forward
            // direction for 100 units. It only hits colliders on the InteractiveItem layer.
            RaycastHit[] hitList = Physics.RaycastAll(
                new Ray(SingletonDontDestroy<CameraController>.Instance.MainCamera.ScreenToWorldPoint(touch.position),
                    SingletonDontDestroy<CameraController>.Instance.MainCamera.transform.forward), 100.0f,
                1 << LayerMask.NameToLayer("InteractiveItem"));
            if (hitList.Length != 0)
            {
                for (int i = 0; i < hitList.Length; i++)
                {
                    // Items are tried in the order RaycastAll returns them, which Unity does not
                    // sort by distance. The loop stops at the first item whose OnClickItem returns
                    // true.
                    if (hitList[i].transform.GetComponent<InteractiveItem>().OnClickItem())
                    {
                        break;
                    }
                }
            }
        }
    }
}
