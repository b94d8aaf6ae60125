using Framework;

/// <summary>
/// Localized text whose content may hold quad tags for inline pictures.
/// </summary>
public class LocalizationTextPicMixComponent : LocalizationTextComponent
{
}
