namespace Framework.FSM
{
    /// <summary>
    /// Target of an EditableFSM graph; it keeps the current node, null while stopped.
    /// </summary>
    public interface IEditableFSM
    {
        StatusNode GetCurrentStatusNode();

        void SetStatus(StatusNode node);

        void SwitchStatus(StatusNode node);
    }
}
