/*
 * Returns its configured StatusReturn on every Update, so the graph follows whichever connection
 * matches that value.
 */
namespace Framework.FSM
{
    [System.Serializable]
    [CreateNode(Menu = "Add Node/Func Node/SpecificReturnNode - 特定返回节点")]
    public class SpecificReturnNode : StatusNode
    {
        public StatusReturn StatusReturn;

        public SpecificReturnNode()
        {
            Name = "特定返回节点";
        }

        public override StatusReturn Update(float deltaTime, object target)
        {
            return StatusReturn;
        }
    }
}
