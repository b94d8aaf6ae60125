/*
 * Runs all its child nodes side by side on a working copy of the list, made in EnterNode, so the
 * configured nodeSequences is never changed. Each Update ticks every remaining child and drops
 * those that return anything but Running.
 */
namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/ParallelNode - 并行节点")]
    public class ParallelNode : StatusNode
    {

        public System.Collections.Generic.List<StatusNode> nodeSequences = new System.Collections.Generic.List<StatusNode>(3);
        [System.NonSerialized]
        private System.Collections.Generic.List<StatusNode> tmpNodeSequences;

        public ParallelNode()
        {
            Name = "并行节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (tmpNodeSequences == null)
                return StatusReturn.Fail;

            // In the frame where the last children finish, Update still returns Running, so
            // Success comes on the following Update. With no children at all, EnterNode leaves the
            // copy null and Update returns Fail.
            if (tmpNodeSequences.Count == 0)
                return StatusReturn.Success;

            for (int i = 0; i < tmpNodeSequences.Count; i++)
            {
                if (tmpNodeSequences[i].Update(deltaTime, target) != StatusReturn.Running)
                {
                    tmpNodeSequences.RemoveAt(i--);
                }
            }

            return StatusReturn.Running;
        }

        public override void EnterNode()
        {
            tmpNodeSequences = nodeSequences.Count > 0 ? new System.Collections.Generic.List<StatusNode>(nodeSequences) : null;
            if (tmpNodeSequences != null)
            {
                for (int i = 0; i < tmpNodeSequences.Count; i++)
                {
                    tmpNodeSequences[i].EnterNode();
                }
            }
        }
    }
}
