// Stand-in for the storage driver's managed API (SSI_Managed): the enums that IAStorCommon names.
// Where src/ spells one thing in several ways, the names share one value.
namespace SSI_Managed;

public enum ssi_controller_type
{
    SSI_CT_INTEL,
    ssi_controller_type_rste = SSI_CT_INTEL,
    SSI_CT_VROC,
    ssi_controller_type_vmd = SSI_CT_VROC,
}

/// <summary>Ordered: the types above SATA report their port as the SCSI target.</summary>
public enum ssi_drive_type : byte
{
    ssi_drive_type_scsi,
    ssi_drive_type_atapi,
    SSI_DT_OPTANE,
    ssi_drive_type_sata,
    ssi_drive_type_nvme,
    SSI_DT_VMD = ssi_drive_type_nvme,
}

public enum ssi_drive_status
{
    ssi_drive_status_online,
    ssi_drive_status_pfa,
    ssi_drive_status_failed,
    eDriveStatusFailed = ssi_drive_status_failed,
    ssi_drive_status_bad_smart,
    eDriveStatusSmart = ssi_drive_status_bad_smart,
    SSI_DS_DETACHED,
    eDriveStatusMissing = SSI_DS_DETACHED,
    SSI_DS_HALTED,
    ssi_drive_status_unknown,
    ssi_drive_status_device_report_only,
    ssi_drive_status_nta,
    ssi_drive_status_non_member,
    ssi_drive_status_device_rescue_only,
    ssi_drive_status_not_applicable,
}

public enum ssi_drive_usage : byte
{
    ssi_drive_usage_unknown,
    ssi_drive_usage_not_in_array,
    ssi_drive_usage_data,
    ssi_drive_usage_normal = ssi_drive_usage_data,
    SSI_DU_MEMBER = ssi_drive_usage_data,
    ssi_drive_usage_system,
    ssi_drive_usage_cache,
    ssi_drive_usage_journal,
    ssi_drive_usage_journaling = ssi_drive_usage_journal,
    eDriveUsageJournal = ssi_drive_usage_journal,
    ssi_drive_usage_journaling_platform,
    SSI_DU_SPARE,
}

public enum ssi_volume_state
{
    SSI_VOLUME_STATE_NORMAL,
    SSI_VOLUME_STATE_DEGRADED,
    eVolumeStateDegraded = SSI_VOLUME_STATE_DEGRADED,
    SSI_VOLUME_STATE_DEGRADED_DATA_LOSS,
    eVolumeStateFailed = SSI_VOLUME_STATE_DEGRADED_DATA_LOSS,
    SSI_VOLUME_STATE_LOCKED,
    SSI_VOLUME_STATE_REBUILD,
    eVolumeStateRebuilding = SSI_VOLUME_STATE_REBUILD,
    SSI_VOLUME_STATE_MIGRATION,
    eVolumeStateMigrating = SSI_VOLUME_STATE_MIGRATION,
    SSI_VOLUME_STATE_INITIALIZING,
    eVolumeStateInitializing = SSI_VOLUME_STATE_INITIALIZING,
    SSI_VOLUME_STATE_VERIFY,
    eVolumeStateVerifying = SSI_VOLUME_STATE_VERIFY,
    SSI_VOLUME_STATE_BACKGROUND_INITIALIZING,
    eVolumeStateVerifyingAndFixing,
}

public enum ssi_raid_level
{
    SSI_RAID_LEVEL_UNKNOWN,
    SSI_RAID_LEVEL_1,
    SSI_RL_RAID1 = SSI_RAID_LEVEL_1,
    SSI_RAID_LEVEL_1E,
    SSI_RAID_LEVEL_10,
    SSI_RAID_LEVEL_5,
    SSI_RL_RAID5 = SSI_RAID_LEVEL_5,
}

/// <summary>Only the zero size has a name; the others are given as numbers.</summary>
public enum ssi_strip_size
{
    SSI_STRIP_SIZE_0,
}

public enum ssi_volume_cache_policy
{
    SSI_VOLUME_WB_CACHE_ON,
    SSI_VOLUME_WB_CACHE_ON_WITH_BATTERY,
    SSI_VOLUME_WB_CACHE_ON_WITH_UPS,
}

public enum ssi_rwh_policy
{
    SSI_RWH_OFF,
    SSI_RWH_DISTRIBUTED,
    SSI_RWH_JOURNALING_DRIVE,
}

public enum ssi_sku_mode
{
    ssi_sku_mode_standard,
    ssi_sku_mode_advanced,
    ssi_sku_mode_premium,
    ssi_sku_mode_custom,
    ssi_sku_mode_optane_only,
}

public enum ssi_encryption_ability
{
    ssi_encryption_ability_none,
    ssi_encryption_ability_encrypted,
    ssi_encryption_ability_encryptable,
}

public enum ssi_encryption_status
{
    ssi_encryption_status_unprotected,
    ssi_encryption_status_unlocked,
    ssi_encryption_status_locked,
}

public enum ssi_pci_link_rate
{
    ssi_pci_link_rate_2500,
    ssi_pci_link_rate_5000,
    ssi_pci_link_rate_8000,
    ssi_pci_link_rate_16000,
    ssi_pci_link_rate_32000,
    ssi_pci_link_rate_64000,
}

public enum ssi_ata_negotiated_link_rate
{
    ssi_ata_negotiated_link_rate_gen1,
    ssi_ata_negotiated_link_rate_gen2,
    ssi_ata_negotiated_link_rate_gen3,
    ssi_ata_negotiated_link_rate_16,
}
