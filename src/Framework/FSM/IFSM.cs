namespace Framework.FSM
{
    /// <summary>
    /// Owner of a current Status; a status asks it to switch to the next one.
    /// </summary>
    public interface IFSM
    {
        void SwitchStatus(Status status, params object[] args);
    }
}
