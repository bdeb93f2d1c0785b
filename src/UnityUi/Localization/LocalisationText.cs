namespace UnityUi.Localization
{
    /// <summary>
    /// The same localized text component under its other name.
    /// </summary>
    public class LocalisationText : UiTextLocalizer
    {
    }
}
