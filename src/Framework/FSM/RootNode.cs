/*
 * Nested state machine inside one node. EnterNode starts at rootStartNode, and Update runs the
 * current inner node; any non-Running result follows that node's connection and enters the next
 * node. When no connection matches, that result becomes this node's own result, so the outer graph
 * can act on it. With no start node, Update returns Fail.
 */
namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Logic Node/RootNode - 根节点")]
    public class RootNode : StatusNode
    {
        [System.NonSerialized]
        private StatusNode currentNode;
        public StatusNode rootStartNode;

        public RootNode()
        {
            Name = "根节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            if (currentNode == null)
                return StatusReturn.Fail;

            var condition = currentNode.Update(deltaTime, target);
            if (condition != StatusReturn.Running)
            {
                var node = currentNode.GetStatus(condition);
                if (node == null)
                {
                    return condition;
                }
                currentNode = node;
                currentNode.EnterNode();
                return StatusReturn.Running;
            }
            return StatusReturn.Running;
        }
        public override void EnterNode()
        {
            currentNode = rootStartNode;
            currentNode?.EnterNode();
        }
    }
}
