/*
 * Sequence that wraps around. Each SequenceOver from the current child moves to the next child,
 * returning to the first after the last and counting one loop. Once LoopTime loops are done it
 * returns Success, and a negative LoopTime loops forever.
 */
using UnityEngine;

namespace Framework.FSM
{

    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/SequenceLoopNode - 循环队列节点")]
    public class SequenceLoopNode : SequenceNode
    {
        public int LoopTime;
        [System.NonSerialized]
        private int loopCounter;

        public SequenceLoopNode()
        {
            Name = "循环队列节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (nodeIndex == -1)
                return StatusReturn.Fail;

            if (LoopTime >= 0 && loopCounter == LoopTime)
                return StatusReturn.Success;

            var result = nodeSequences[nodeIndex].Update(deltaTime, target);
            if (result == StatusReturn.SequenceOver)
            {
                nodeIndex++;
                // With 3 children and LoopTime 1, a SequenceOver at index 2 sets the counter to 1
                // and the index to 0, and the next Update returns Success.
                if (nodeIndex == nodeSequences.Count)
                {
                    loopCounter++;
                    nodeIndex = 0;
                }
                nodeSequences[nodeIndex].EnterNode();
                return StatusReturn.Running;
            }

            return result;
        }

        public override void EnterNode()
        {
            base.EnterNode();
            loopCounter = 0;
        }
    }
}
