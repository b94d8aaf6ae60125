/*
 * Random node that repeats. Each time the chosen child returns RandomOver, a new child is picked
 * at random and entered, which counts as one loop. After LoopTime loops the node returns Success,
 * while a negative LoopTime never stops; any other child result is passed up unchanged.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/RandomLoopNode - 循环随机节点")]
    public class RandomLoopNode : RandomNode
    {
        public int LoopTime;
        private int loopCounter;

        public RandomLoopNode()
        {
            Name = "循环随机节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (nodeIndex == -1)
                return StatusReturn.Fail;

            // With LoopTime 2, the second RandomOver raises the counter to 2, and the next Update
            // returns Success without ticking a child.
            if (LoopTime >= 0 && loopCounter == LoopTime)
                return StatusReturn.Success;

            var result = nodeSequences[nodeIndex].Update(deltaTime, target);
            if (result == StatusReturn.RandomOver)
            {
                loopCounter++;
                nodeIndex = Random.Range(0, nodeSequences.Count);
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
