namespace L10N;

using System.Globalization;
using System.Resources;

/// <summary>
/// The user interface text resources (IAStorUI.resx), looked up by key.
/// </summary>
public static class IAStorUI
{
    /// <summary>
    /// Gets the resource manager over IAStorUI.resx.
    /// </summary>
    public static ResourceManager ResourceManager { get; } = new(typeof(IAStorUI));

    /// <summary>
    /// Gets or sets the culture of the property lookups; null means the current UI culture.
    /// </summary>
    public static CultureInfo Culture { get; set; }

    /// <summary>
    /// Gets the sector size format, e.g. "4,096 bytes".
    /// </summary>
    public static string UT_9_5_66 => ResourceManager.GetString(nameof(UT_9_5_66), Culture);

    /// <summary>
    /// Gets the text for an unknown value.
    /// </summary>
    public static string UT_1_0_58 => ResourceManager.GetString(nameof(UT_1_0_58), Culture);

    /// <summary>
    /// Gets the name of the information severity.
    /// </summary>
    public static string U_3_0_21 => ResourceManager.GetString(nameof(U_3_0_21), Culture);

    /// <summary>
    /// Gets the name of the warning severity.
    /// </summary>
    public static string UT_3_0_13 => ResourceManager.GetString(nameof(UT_3_0_13), Culture);

    /// <summary>
    /// Gets the name of the error severity.
    /// </summary>
    public static string UT_3_0_14 => ResourceManager.GetString(nameof(UT_3_0_14), Culture);
}
