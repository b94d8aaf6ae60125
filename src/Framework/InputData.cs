using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Holds at most two touches; index 0 is the first finger and index 1 the second.
    /// </summary>
    public class InputData
    {
        /// <summary>
        /// true表示现在有触摸位置数据
        /// </summary>
        public bool isAnyInput;
        /// <summary>
        /// true表示一次点击按下松开（用于点击攻击）暂时未用
        /// </summary>
        public bool isTouchClick;
        /// <summary>
        /// 本帧位置
        /// </summary>
        public Vector3[] TouchesPosition = new Vector3[2];
        /// <summary>
        /// 距离上帧位置的移动的差值
        /// </summary>
        public Vector3[] MoveDeltas = new Vector3[2];

        /// <summary>
        /// 双指触摸距离
        /// </summary>
        public float DoubleTouchDis;

        /// <summary>
        /// 距离上帧触摸距离的差值
        /// </summary>
        public float DoubleTouchDelta;

        /// <summary>
        /// Not reset by Clear, so it keeps its last value across clears.
        /// </summary>
        public bool IsPointerOverUI = false;//当前是否有覆盖UI


        public void Clear()
        {
            // Clear leaves DoubleTouchDis and DoubleTouchDelta untouched, so pinch values persist
            // until a status overwrites them.
            isAnyInput = isTouchClick = false;
            TouchesPosition[0] = TouchesPosition[1] = Vector3.zero;
            MoveDeltas[0] = MoveDeltas[1] = Vector3.zero;
        }
    }
}
