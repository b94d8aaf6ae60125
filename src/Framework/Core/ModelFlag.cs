namespace Framework.Core
{
    /// <summary>
    /// Key of the Model registry, one value per model.
    /// </summary>
    public enum ModelFlag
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
        AdTime
    }
}
