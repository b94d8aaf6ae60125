namespace Framework.Core
{
    /// <summary>
    /// Key of the View registry, one value per view.
    /// </summary>
    public enum ViewFlag
    {
        Player,
        Environment,
        Build,
        Production,
        Rabbit,
        Truck,
        MusicBox,
        DayNight,
        OfflineIncome
    }
}
