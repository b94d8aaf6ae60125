/*
 * Runs a touch-input state machine once per frame after Init. Init creates the shared InputData
 * and one object per input status, then enters NoInputStatus. Each Update passes the frame time
 * and InputData to the current status's InputUpdate. SwitchStatus broadcasts TouchInputChange,
 * exits the old status and enters the new one, while the query methods read InputData and
 * Input.touchCount.
 */
using Framework.FSM;
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework
{
    public class TouchInput : SingletonDontDestroy<TouchInput>, IFSM
    {
        public InputData InputData;

        private bool isInitialized;
        private InputStatus currentStatus;

        /// <summary>
        /// These fields are static, so the status objects built by the latest Init are shared by
        /// all users of the class.
        /// </summary>
        public static NoInputStatus NoInputStatus;
        public static SingleTouchStatus SingleTouchStatus;
        public static DoubleTouchStatus DoubleTouchStatus;


        public float MinAngleForDoubleTouches = 120; //双指的最小角度 (滑动角度)


        public void Init()
        {
            isInitialized = true;
            InputData = new InputData();
            InputData.Clear();
            InitStatus();
        }

        private void Update()
        {
            // Update does nothing before Init, because currentStatus stays null until InitStatus
            // switches to a status.
            if (!isInitialized)
            {
                return;
            }
            FSMUpdate(Time.deltaTime);
        }

        /// <summary>
        /// 获取某个手指的坐标
        /// </summary>
        /// <param name="touchIndex"></param>
        /// <returns></returns>
        public Vector3 GetTouchPosition(int touchIndex)
        {
            // touchIndex must be 0 or 1, because both arrays hold two entries.
            return InputData.TouchesPosition[touchIndex];
        }

        /// <summary>
        /// 获取某个手指的改动值
        /// </summary>
        /// <param name="touchIndex"></param>
        /// <returns></returns>
        public Vector3 GetTouchDelta(int touchIndex)
        {
            return InputData.MoveDeltas[touchIndex];
        }

        /// <summary>
        /// 返回几根手指按下的情况
        /// </summary>
        /// <returns></returns>
        public int GetTouchCount()
        {
            return Input.touchCount;
        }

        /// <summary>
        /// 判断是否有双手张开的操作
        /// </summary>
        /// <returns></returns>
        public bool IsTryEnlargeScreen()
        {
            if (GetTouchCount() != 2)
                return false;

            // This needs exactly two touches. A positive DoubleTouchDelta counts as spreading, a
            // negative one as pinching, and zero as neither.
            return InputData.DoubleTouchDelta > 0;
        }

        public bool IsTryZoomOutScreen()
        {
            if (GetTouchCount() != 2)
                return false;

            return InputData.DoubleTouchDelta < 0;
        }


        /// <summary>
        /// 初始化操作输入状态
        /// </summary>
        private void InitStatus()
        {
            NoInputStatus = new NoInputStatus(this);
            SingleTouchStatus = new SingleTouchStatus(this);
            DoubleTouchStatus = new DoubleTouchStatus(this);
            // The first switch also broadcasts TouchInputChange, and there is no previous status
            // to exit.
            SwitchStatus(NoInputStatus);
        }

        /// <summary>
        /// 状态更新
        /// </summary>
        /// <param name="deltaTime"></param>
        public void FSMUpdate(float deltaTime)
        {
            currentStatus.InputUpdate(deltaTime, InputData);
        }

        /// <summary>
        /// 切换状态
        /// </summary>
        /// <param name="status"></param>
        public void SwitchStatus(Framework.FSM.Status status, params object[] args)
        {
            // The event goes out before the old status exits, so listeners run while the old
            // status is still current.
            InputEventManager.BroadcastEvent(InputEventEnum.TouchInputChange, null);
            currentStatus?.OnExit();
            // The cast throws InvalidCastException for a status not derived from InputStatus.
            currentStatus = (InputStatus)status;
            // args are passed to the new status unchanged.
            currentStatus.OnEnter(args);
        }
        
        /// <summary>
        /// 手点击是否在UI层
        /// </summary>
        /// <returns></returns>
        public static bool IsPointerOverGameObject()
        {
            var touches = Input.touches;
            if (touches.Length != 0)
            {
                // This requires EventSystem.current whenever a touch is down, and returns true as
                // soon as one touch is over UI.
                for (int i = 0; i < touches.Length; i++)
                {
                    // Each touch is asked by its own finger id, which need not match its place in
                    // the array (the second finger keeps id 1 after the first is lifted).
                    if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                    {
                        return true;
                    }
                }
            }
            // With no touches, or none over UI, the result is false; mouse pointers are not
            // checked.
            return false;
        }
    }
}
