/*
 * Runs its children one after another, starting with the first on EnterNode. A SequenceOver result
 * moves to and enters the next child. Other results pass up unchanged, and with no children Update
 * returns Fail.
 */
using UnityEngine;

namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/SequenceNode - 队列节点")]
    public class SequenceNode : StatusNode
    {
        public System.Collections.Generic.List<StatusNode> nodeSequences = new System.Collections.Generic.List<StatusNode>(3);
        [System.NonSerialized]
        protected int nodeIndex;

        public SequenceNode()
        {
            Name = "队列节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (nodeIndex == -1)
                return StatusReturn.Fail;

            var result = nodeSequences[nodeIndex].Update(deltaTime, target);
            // The last child's SequenceOver is not consumed: with 3 children, a SequenceOver at
            // index 2 is returned to the parent.
            if (result == StatusReturn.SequenceOver && nodeIndex < nodeSequences.Count - 1)
            {
                nodeIndex++;
                nodeSequences[nodeIndex].EnterNode();
                return StatusReturn.Running;
            }

            return result;
        }

        public override void EnterNode()
        {
            if (nodeSequences.Count == 0)
            {
                nodeIndex = -1;
            }
            else
            {
                nodeIndex = 0;
                nodeSequences[nodeIndex].EnterNode();
            }
        }
    }
}
