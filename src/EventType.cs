namespace IAStorCommon;

/// <summary>
/// Defines system event types.
/// </summary>
public enum EventType
{
    /// <summary>
    /// An array has been created.
    /// </summary>
    VolumeCreated = 1000,

    /// <summary>
    /// The array has failed.
    /// </summary>
    VolumeFailed,

    /// <summary>
    /// Volume initialization has completed.
    /// </summary>
    VolumeInitializeComplete = 1002,

    /// <summary>
    /// Rebuild has started.
    /// </summary>
    VolumeRebuildStarted = 1003,

    /// <summary>
    /// Rebuild process has completed.
    /// </summary>
    VolumeRebuildComplete = 1004,

    /// <summary>
    /// Volume Verify started.
    /// </summary>
    VolumeVerifyStarted = 1005,

    /// <summary>
    /// Volume Verify stopped.
    /// </summary>
    VolumeVerifyStop = 1006,

    /// <summary>
    /// Volume Verify and fix operation started.
    /// </summary>
    VolumeVerifyAndFixStarted = 1007,

    /// <summary>
    /// Volume verify and fix operation stopped.
    /// </summary>
    VolumeVerifyAndFixStop = 1008,

    /// <summary>
    /// IMSM - level migration has begun.
    /// </summary>
    VolumeMigrationStarted = 1009,

    /// <summary>
    /// IMSM - level migration has completed.
    /// </summary>
    VolumeMigrationComplete = 1010,

    /// <summary>
    /// Volume Initialization of a non-MSVN has started.
    /// </summary>
    VolumeInitializeStarted = 1011,

    /// <summary>
    /// One of the arrays has degraded.
    /// </summary>
    VolumeDegraded = 1016,

    /// <summary>
    /// An array has been deleted.
    /// </summary>
    VolumeDeleted = 1018,

    /// <summary>
    /// A drive has been added.
    /// </summary>
    DriveAdded = 1030,

    /// <summary>
    /// Drive has failed.
    /// </summary>
    DriveFailed = 1031,

    /// <summary>
    /// A SMART event has occurred.
    /// </summary>
    DriveSmart,

    /// <summary>
    /// A drive is missing.
    /// </summary>
    DriveMissing = 1034,

    /// <summary>
    /// A drive has been removed.
    /// </summary>
    DriveRemoved = 1035,

    /// <summary>
    /// Journaling Drive failed.
    /// </summary>
    JournalingDriveFailed,

    /// <summary>
    /// Members without an explicit value take the previous value plus one. So VolumeFailed is 1001,
    /// DriveSmart is 1032 and JournalingDriveFailed is 1036. The numbering has gaps, such as 1012
    /// to 1015 and 1033. Adding or reordering a member before an implicit one shifts its code, so
    /// new members should get explicit numbers.
    /// </summary>
    StartedEventManager = 1053
}
