/*
 * One outgoing edge of a status node: the result that triggers it and the node it leads to.
 * StatusNode.GetStatus scans these edges.
 */
namespace Framework.FSM
{
    [System.Serializable]
    public class NodeConnection
    {
        public StatusReturn TransCondition;
        public StatusNode NextNode;

        public NodeConnection(StatusReturn condition, StatusNode nextNode)
        {
            TransCondition = condition;
            NextNode = nextNode;
        }
    }
}
