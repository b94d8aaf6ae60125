namespace Framework.FSM
{
    /// <summary>
    /// Result of a StatusNode update, matched against the conditions of its connections.
    /// </summary>
    public enum StatusReturn
    {
        None,
        Running,
        Success,
        Fail,
        SequenceOver,
        RandomOver
    }
}
