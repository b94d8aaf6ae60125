namespace Framework
{
    /// <summary>
    /// A component that LocalizationManager can refresh after a language change.
    /// </summary>
    public interface ILocalizationComponent
    {
        void OnLocalization();
    }
}
