namespace IAStorCommon;

/// <summary>
/// Defines common constants.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Intel vendor id.
    /// </summary>
    public const ushort IntelVendorId = 0x8086;

    /// <summary>
    /// A single Megabyte.
    /// </summary>
    public const double Megabyte = 1.048576E+06;

    /// <summary>
    /// One gigabyte.
    /// </summary>
    public const ulong OneGigabyte = 1073741824;

    /// <summary>
    /// A 1.5 gigabyte journaling drive size.
    /// </summary>
    public const ulong MinJdDriveSize = 1610612736;
}
