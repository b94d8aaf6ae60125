/*
 * Node-graph state machine shared between targets; each target stores its current node, and Run
 * advances it one step. A Running result keeps the node, Fail stops the machine, and any other
 * result follows the node's connection for that result. SwitchStatus exits the old node and stops
 * the machine when no connection matches. StartFSM places StartNode without entering it, and
 * because StartNode returns Success, the first Run moves along its Success connection.
 */
using UnityEngine;

namespace Framework.FSM
{
    [System.Serializable]
    public class EditableFSM
    {
        public string FSMName;
        public StartNode StartNode;
        public System.Collections.Generic.List<StatusNode> allNodes = new System.Collections.Generic.List<StatusNode>();

        public EditableFSM(string fsmName)
        {
            this.FSMName = fsmName;
            this.StartNode = new StartNode();
        }

        public void Run(float deltaTime, IEditableFSM target)
        {
            if (target.GetCurrentStatusNode() == null)
            {
                return;
            }

            var condition = target.GetCurrentStatusNode().Update(deltaTime, target);
            if (condition == StatusReturn.Running)
            {
                return;
            }

            if (condition == StatusReturn.Fail)
            {
                StopFSM(target);
                return;
            }

            SwitchStatus(target, target.GetCurrentStatusNode().GetStatus(condition));
        }

        public void StartFSM(IEditableFSM target)
        {
            target.SetStatus(StartNode);
        }

        public void StopFSM(IEditableFSM target)
        {
            target.SetStatus(null);
        }

        public void SwitchStatus(IEditableFSM target, StatusNode node)
        {
            target.GetCurrentStatusNode().ExitNode();
            if (node == null)
            {
                StopFSM(target);
                return;
            }

            target.SwitchStatus(node);
            node.EnterNode();
        }
    }
}
