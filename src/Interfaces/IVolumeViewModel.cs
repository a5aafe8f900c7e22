namespace IAStorCommon.Interfaces;

/// <summary>
/// An interface for exposing the view model used to bind SSI_Managed.Volume Volume instances to.
/// </summary>
public interface IVolumeViewModel
{
    /// <summary>
    /// Gets the raid data strip size display.
    /// </summary>
    string DataStripSize { get; }

    /// <summary>
    /// Gets the format "#A (#B physical/#C logical)" where 'A' is the
    /// logical sector size, 'B' is the physical sector size and 'C' is the
    /// logical sector size.
    /// </summary>
    string LogicalSectorSize { get; }

    /// <summary>
    /// Gets the model this instance represents.
    /// </summary>
    SSI_Managed.Volume Model { get; }

    /// <summary>
    /// Gets the physical sector size.
    /// </summary>
    string PhysicalSectorSize { get; }

    /// <summary>
    /// Gets the volumes RAID level display.
    /// </summary>
    string RaidLevel { get; }

    /// <summary>
    /// Gets the RAID write policy.
    /// </summary>
    string RaidWriteHolePolicy { get; }

    /// <summary>
    /// Gets the summary status of the volume to show under Type and HDC controller details.
    /// </summary>
    string Status { get; }

    /// <summary>
    /// Gets a value indicating whether this volume is the system volume.
    /// </summary>
    string SystemVolume { get; }

    /// <summary>
    /// Gets the total volume volume.
    /// </summary>
    string TotalSize { get; }

    /// <summary>
    /// Gets the type of the volume.
    /// </summary>
    string Type { get; }
}
