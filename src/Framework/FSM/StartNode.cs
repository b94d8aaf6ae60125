/*
 * Entry node of EditableFSM. It returns Success on every Update and has empty enter and exit
 * steps, so the machine leaves it along its Success connection.
 */
namespace Framework.FSM
{
    [System.Serializable]
    public class StartNode : StatusNode
    {

        public StartNode()
        {
            Name = "起始节点";
        }
        public override StatusReturn Update(float deltaTime, object target)
        {
            return StatusReturn.Success;
        }

        public override void EnterNode()
        {

        }

        public override void ExitNode()
        {

        }
    }
}
