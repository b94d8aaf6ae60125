namespace Framework.Core
{
    /// <summary>
    /// Key of the System registry, one value per system.
    /// </summary>
    public enum SystemFlag
    {
        Player,
        Environment,
        Build,
        Production,
        Rabbit,
        Truck,
        Mission,
        MusicBox,
        DayNight,
        OfflineIncome,
        AdTime,
        Guide,
        EditableFSM
    }
}
