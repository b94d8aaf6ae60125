/*
 * Picks one child at random on EnterNode and forwards every Update to that child, passing its
 * result up unchanged. With no children it returns Fail.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/RandomNode - 单次随机节点")]
    public class RandomNode : StatusNode
    {
        public System.Collections.Generic.List<StatusNode> nodeSequences = new System.Collections.Generic.List<StatusNode>(3);
        [System.NonSerialized]
        protected int nodeIndex;

        public RandomNode()
        {
            Name = "随机队列";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (nodeIndex == -1)
                return StatusReturn.Fail;
            return nodeSequences[nodeIndex].Update(deltaTime, target);
        }

        public override void EnterNode()
        {
            if (nodeSequences.Count == 0)
            {
                nodeIndex = -1;
            }
            else
            {
                // Random.Range with int bounds excludes the maximum, so for 3 children the index
                // is 0, 1 or 2.
                nodeIndex = Random.Range(0, nodeSequences.Count);
                nodeSequences[nodeIndex].EnterNode();
            }
        }
    }
}
