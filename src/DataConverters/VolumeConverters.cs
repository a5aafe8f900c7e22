namespace IAStorCommon.DataConverters;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using global::L10N.CultureSupport;
using global::SSI_Managed;

/// <summary>
/// Logic to convert volume values to descriptive displayable values.
/// </summary>
[ExcludeFromCodeCoverage]
public static class VolumeConverters
{
    /// <summary>
    /// Creates a string description from the volume size in GiB.
    /// Example, "465.26 GiB".
    /// </summary>
    /// <param name="volume"> The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The total volume volume description.</returns>
    public static string GetDisplayTotalSize(this Volume volume, CultureInfo? culture = null)
        => GetDisplayTotalSize(volume.Size, culture);

    /// <summary>
    /// Creates a string description from the volume size in GiB.
    /// Example, "465.26 GiB".
    /// </summary>
    /// <param name="size"> The volume size.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The total volume size description.</returns>
    public static string GetDisplayTotalSize(ulong size, CultureInfo? culture = null)
    {
        // A null culture falls back to the calling thread's CurrentCulture, so the same call can
        // give different text on different threads.
        culture ??= CultureInfo.CurrentCulture;
        // The size is shown in GiB with two decimals and culture group separators. For example,
        // 465.256 gives "465.26" under en-US. The culture is passed both to the resource lookup
        // and to the number formatting, so the text and the digits follow the same locale.
        return string.Format(culture, ResourceManagerUI.GetString("UT_1_0_54", culture), ByteValueConverters.ConvertBytesToGibiBytesWithDetails(size).ToString("#,##0.00", culture));
    }

    /// <summary>
    /// Gets the discontinued sata volume description showing the volume percentage loss.
    /// Example "Volume gets 99% lost, because of discontinued SATA devices"
    /// </summary>
    /// <param name="volumePercentage">The percentage of volume loss from discontinued SATA drives.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    public static string GetDisplayVolumePercentage(double volumePercentage, CultureInfo? culture = null)
        => string.Format(culture ?? CultureInfo.CurrentCulture, ResourceManagerUI.GetString("UH_1_0_93", culture), volumePercentage);

    /// <summary>
    /// Gets the display to show whether the volume is initialized or not initialized.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>A description of the initialization state, Either "Initialized", or "Not initialized".</returns>
    public static string GetInitializedDisplay(this Volume volume, CultureInfo? culture = null)
        => GetInitializedDisplay(volume.Initialized, culture);

    /// <summary>
    /// Gets the display to show whether the volume is initialized or not initialized.
    /// </summary>
    /// <param name="initialized">The volume's initialization status.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>A description of the initialization state, Either "Initialized", or "Not initialized".</returns>
    public static string GetInitializedDisplay(bool initialized, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // These are the same two resource keys that GetSystemVolumeDisplay uses for true and
        // false, so both displays read the same wording.
        return initialized ? ResourceManagerUI.GetString("UT_1_0_80", culture) : ResourceManagerUI.GetString("UT_1_0_81", culture);
    }

    /// <summary>
    /// Gets the sector size display showing the size and units.
    /// Example, 4,096 Bytes.
    /// </summary>
    /// <param name="blockSize"> The block size.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The full string display for the block size.</returns>
    public static string GetSectorSizeDisplay(uint blockSize, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;
        // The "0,0" pattern has two digit placeholders and a group separator. So 4096 shows as
        // "4,096" and 512 as "512", but 0 shows as "00" and 5 as "05".
        return string.Format(culture, ResourceManagerUI.GetString("UT_9_5_66", culture), blockSize.ToString("0,0", culture));
    }

    /// <summary>
    /// Gets the sector size display showing the size and units.
    /// Example, 4,096 Bytes.
    /// </summary>
    /// <param name="sectorSize"> The sector size.</param>
    /// <param name="currentCulture">The current culture, Typically provided by the caller.</param>
    /// <returns>The full string display for the sector size.</returns>
    public static string GetSectorSizeDisplay(uint sectorSize, IFormatProvider currentCulture)
        => string.Format(currentCulture, L10N.IAStorUI.UT_9_5_66, sectorSize.ToString("0,0", currentCulture));

    /// <summary>
    /// Creates a string description of the strip size in bytes.
    /// Example, "128 kb".
    /// </summary>
    /// <param name="volume"> The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The strip size description.</returns>
    public static string GetStripSizeVolumeDisplay(this Volume volume, CultureInfo? culture = null)
        => GetStripSizeVolumeDisplay(volume.StripSize, culture);

    /// <summary>
    /// Creates a string description of the strip size in bytes.
    /// Example, "128 kb".
    /// </summary>
    /// <param name="stripSize">The strip size.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The strip size description.</returns>
    public static string GetStripSizeVolumeDisplay(this ssi_strip_size stripSize, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // A zero strip size is handled first, before the numeric branches. It shows the same
        // UT_1_0_58 text that the other converters use for unknown values.
        if (stripSize == ssi_strip_size.SSI_STRIP_SIZE_0)
        {
            return ResourceManagerUI.GetString("UT_1_0_58", culture);
        }

        // Enum values up to 256 are doubled and shown with UH_1_0_17. For example, 64 gives 128.
        // The largest value here is 256 * 2 = 512, so the checked multiply cannot overflow.
        // Negative values would also take this branch.
        if ((int)stripSize <= 256)
        {
            return string.Format(culture, ResourceManagerUI.GetString("UH_1_0_17", culture), checked(((int)stripSize) * 2));
        }

        // Larger values are divided by 512 and shown with UH_1_0_12. For example, 1024 gives 2.
        // Integer division truncates, so 700 gives 1.
        int stripSizeInKbytes = (int)stripSize / 512;

        return string.Format(culture, ResourceManagerUI.GetString("UH_1_0_12", culture), stripSizeInKbytes);
    }

    /// <summary>
    /// Gets the system volume display showing if this volume is the system volume.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>A string stating it is the system volume, Or it is not the system volume.</returns>
    public static string GetSystemVolumeDisplay(this Volume volume, CultureInfo? culture = null)
        => GetSystemVolumeDisplay(volume.SystemVolume, culture);

    /// <summary>
    /// Gets the system volume display showing if this volume is the system volume.
    /// </summary>
    /// <param name="isSystemVolume">IsSystemVolume true if volume is system volume; otherwise false .</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>A string stating it is the system volume, Or it is not the system volume.</returns>
    public static string GetSystemVolumeDisplay(bool isSystemVolume, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // This reuses the initialized/not-initialized keys for true and false.
        return isSystemVolume
            ? ResourceManagerUI.GetString("UT_1_0_80", culture)
            : ResourceManagerUI.GetString("UT_1_0_81", culture);
    }

    /// <summary>
    /// Creates a string description of the volume wb cache policy.
    /// Example, "Delayed".
    /// </summary>
    /// <param name="volume"> The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The write-back cache policy description.</returns>
    public static string GetVolumeCacheDisplay(this Volume volume, CultureInfo? culture = null)
        => GetVolumeCacheDisplay(volume.CachePolicy, culture);

    /// <summary>
    /// Creates a string description of the volume wb cache policy.
    /// Example, "Delayed".
    /// </summary>
    /// <param name="volumeCachePolicy">The volume cache policy.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The write-back cache policy description.</returns>
    public static string GetVolumeCacheDisplay(this ssi_volume_cache_policy volumeCachePolicy, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // Battery-backed and UPS-backed write-back share one text. Every other policy, including
        // any value added to the enum later, falls to UT_1_0_58.
        return volumeCachePolicy switch
        {
            ssi_volume_cache_policy.SSI_VOLUME_WB_CACHE_ON
            => ResourceManagerUI.GetString("UT_3_0_38", culture),

            ssi_volume_cache_policy.SSI_VOLUME_WB_CACHE_ON_WITH_BATTERY
            or ssi_volume_cache_policy.SSI_VOLUME_WB_CACHE_ON_WITH_UPS
            => ResourceManagerUI.GetString("UT_1_0_99", culture),
            _ => ResourceManagerUI.GetString("UT_1_0_58", culture),
        };
    }

    /// <summary>
    /// Gets the volume can cancel action.
    /// </summary>
    /// <param name="volumeState">State of the volume.</param>
    /// <returns>bool.</returns>
    public static bool GetVolumeCanCancelAction(this ssi_volume_state volumeState)
        => volumeState switch
        {
            ssi_volume_state.SSI_VOLUME_STATE_BACKGROUND_INITIALIZING
            or ssi_volume_state.SSI_VOLUME_STATE_VERIFY => true,
            _ => false,
        };

    /// <summary>
    /// Creates a string description of the volume raid level.
    /// Example, "RAID 1".
    /// </summary>
    /// <param name="volume"> The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The raid level description.</returns>
    public static string GetVolumeRaidLevelDisplay(this Volume volume, CultureInfo? culture = null)
        => GetVolumeRaidLevelDisplay(volume.RaidLevel, culture);

    /// <summary>
    /// Creates a string description of the volume raid level.
    /// Example, "RAID 1".
    /// </summary>
    /// <param name="raidLevel">The raidLevel.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The raid level description.</returns>
    public static string GetVolumeRaidLevelDisplay(this ssi_raid_level raidLevel, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // UNKNOWN and every unlisted level, including any level added later, share UT_1_0_58. A
        // new level needs its own arm to get its own text.
        return raidLevel switch
        {
            ssi_raid_level.SSI_RAID_LEVEL_1 => ResourceManagerUI.GetString("UT_1_0_59", culture),
            ssi_raid_level.SSI_RAID_LEVEL_1E => ResourceManagerUI.GetString("UT_1_0_61", culture),
            ssi_raid_level.SSI_RAID_LEVEL_10 => ResourceManagerUI.GetString("UT_1_0_62", culture),
            ssi_raid_level.SSI_RAID_LEVEL_5 => ResourceManagerUI.GetString("UT_1_0_63", culture),
            ssi_raid_level.SSI_RAID_LEVEL_UNKNOWN => ResourceManagerUI.GetString("UT_1_0_58", culture),
            _ => ResourceManagerUI.GetString("UT_1_0_58", culture),
        };
    }

    /// <summary>
    /// Determines whether the specified volume state should show state icon.
    /// </summary>
    /// <param name="volumeState">The volume state.</param>
    /// <returns>
    ///   <c>true</c> if the specified volume state should show state icon; otherwise, <c>false</c>.
    /// </returns>
    public static bool GetVolumeShowStateIcon(this ssi_volume_state volumeState)
        => volumeState switch
        {
            ssi_volume_state.SSI_VOLUME_STATE_DEGRADED
            or ssi_volume_state.SSI_VOLUME_STATE_DEGRADED_DATA_LOSS
            => true,
            _ => false,
        };

    /// <summary>
    /// Creates a string description of the volume status.
    /// Example, "Rebuild 7%".
    /// </summary>
    /// <param name="volume"> The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The status description.</returns>
    public static string GetVolumeStatusDisplay(this Volume volume, CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;

        // MigrationProgress is scaled from a 0 to 65535 range to a whole percent. For example,
        // 4587 gives 6.9993 and rounds to 7, and 65535 gives 100. Exact halves round up rather
        // than to even. The value is computed for every state, but only the progress states below
        // use it.
        double rebuildPercentage = Math.Round((volume.MigrationProgress / 65535d) * 100, 0, MidpointRounding.AwayFromZero);

        // The plain states format their resource with no arguments. The progress states insert the
        // percentage as a grouped whole number.
        return volume.State switch
        {
            ssi_volume_state.SSI_VOLUME_STATE_NORMAL =>
                string.Format(culture, ResourceManagerUI.GetString("UT_1_0_65", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_DEGRADED =>
                string.Format(culture, ResourceManagerUI.GetString("UT_1_0_66", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_DEGRADED_DATA_LOSS =>
                string.Format(culture, ResourceManagerUI.GetString("UT_1_0_67", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_LOCKED =>
                string.Format(culture, ResourceManagerUI.GetString("UT_1_0_73", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_REBUILD
              => string.Format(culture, ResourceManagerUI.GetString("UT_1_0_68", culture), rebuildPercentage.ToString("N0", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_MIGRATION
              => string.Format(culture, ResourceManagerUI.GetString("UT_1_0_69", culture), rebuildPercentage.ToString("N0", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_INITIALIZING
              => string.Format(culture, ResourceManagerUI.GetString("UT_1_0_70", culture), rebuildPercentage.ToString("N0", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_VERIFY
              => string.Format(culture, ResourceManagerUI.GetString("UT_1_0_71", culture), rebuildPercentage.ToString("N0", culture)),
            ssi_volume_state.SSI_VOLUME_STATE_BACKGROUND_INITIALIZING
              => string.Format(culture, ResourceManagerUI.GetString("UT_1_0_72", culture), rebuildPercentage.ToString("N0", culture)),
            _ => L10N.IAStorUI.UT_1_0_58, // UNKNOWN.
        };
    }

    /// <summary>
    /// Gets the raid write policy is set and can not be changed.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The name of the raid write hole policy, Or unknow, none, unset.</returns>
    public static string RaidWriteHoleDisplay(this Volume volume, CultureInfo? culture = null)
    {
        // This forwards the volume's RwhPolicy, so both overloads always give the same text.
        return RaidWriteHoleDisplay(volume.RwhPolicy, culture);
    }

    /// <summary>
    /// The raid write policy is set and can not be changed.
    /// </summary>
    /// <param name="rwhPolicy">The rwh policy.</param>
    /// <param name="culture">CurrentCulture by default.</param>
    /// <returns>The name of the raid write hole policy, Or unknow, none, unset.</returns>
    public static string RaidWriteHoleDisplay(this ssi_rwh_policy rwhPolicy, CultureInfo? culture = null)
    {
        // A null culture falls back to CurrentCulture before the lookup.
        culture ??= CultureInfo.CurrentCulture;

        // Off, distributed and journaling-drive each have their own text. Any other policy value
        // shows UT_1_0_58.
        return rwhPolicy switch
        {
            ssi_rwh_policy.SSI_RWH_OFF => ResourceManagerUI.GetString("UH_5_0_2", culture),
            ssi_rwh_policy.SSI_RWH_DISTRIBUTED => ResourceManagerUI.GetString("UH_5_0_3", culture),
            ssi_rwh_policy.SSI_RWH_JOURNALING_DRIVE => ResourceManagerUI.GetString("UH_5_0_4", culture),
            _ => ResourceManagerUI.GetString("UT_1_0_58", culture), // UNKNOWN
        };
    }
}
