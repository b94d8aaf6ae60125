namespace Framework
{
    /// <summary>
    /// Pool of T: GetInstance hands one out and RecycleInstance takes it back; each factory reads
    /// its own args.
    /// </summary>
    public interface IFactory<T>
    {
        T GetInstance(params object[] args);

        void RecycleInstance(params object[] args);
    }
}
