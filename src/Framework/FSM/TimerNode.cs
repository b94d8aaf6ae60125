/*
 * Adds up deltaTime from EnterNode on and returns Running until the total reaches Time. From then
 * on it returns its configured StatusReturn on every Update until it is entered again. With Time
 * 1.5 and 0.5-second frames, it returns Running, Running, then the configured value.
 */
using UnityEngine;

namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Func Node/TimerNode - 计时器节点")]
    public class TimerNode : StatusNode
    {
        public float Time;
        public StatusReturn StatusReturn;
        [System.NonSerialized]
        private float timeCounter;
        public TimerNode()
        {
            Name = "计时器节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            timeCounter += deltaTime;
            if (timeCounter >= Time)
            {
                return StatusReturn;
            }
            return StatusReturn.Running;
        }

        public override void EnterNode()
        {
            timeCounter = 0;
        }
    }
}
