namespace L10N.CultureSupport;

using System.Globalization;

/// <summary>
/// Looks up the user interface texts for a culture.
/// </summary>
public static class ResourceManagerUI
{
    /// <summary>
    /// Gets the text of a resource key.
    /// </summary>
    /// <param name="name">The resource key, e.g. "UT_1_0_58".</param>
    /// <param name="culture">The culture of the text; null means the current UI culture.</param>
    public static string GetString(string name, CultureInfo culture) => IAStorUI.ResourceManager.GetString(name, culture);
}
