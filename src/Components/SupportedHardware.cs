namespace Components;

/// <summary>
/// The storage controllers the application knows by name.
/// </summary>
public static class SupportedHardware
{
    /// <summary>
    /// Gets the friendly names of the supported controllers by PCI device id.
    /// </summary>
    public static IReadOnlyDictionary<ushort, string> SupportedControllers { get; } = new Dictionary<ushort, string>
    {
        [0x2822] = "SATA RAID controller",
        [0x467F] = "NVMe RAID controller (VMD)",
    };
}
