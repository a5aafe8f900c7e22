using L10N.CultureSupport;
using SSI_Managed;
using System.Globalization;

namespace IAStorCommon.DataConverters
{
    /// <summary>
    /// Provides set of functions pertaining to a drive.
    /// </summary>
    public static class DriveConverters
    {
        /// <summary>
        /// Displays whether native command queuing is supported.
        /// </summary>
        /// <param name="isNcqSupported">Whether or not native command queuing is supported.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetCommandQueuingTypeDisplay(bool isNcqSupported, CultureInfo culture = null)
            => isNcqSupported ? ResourceManagerUI.GetString("UT_3_0_40", culture) : ResourceManagerUI.GetString("UT_10_5_31", culture);

        /// <summary>
        /// Displays whether native command queuing is supported.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetCommandQueuingTypeDisplay(this Drive drive, CultureInfo culture = null)
            => drive.Type == ssi_drive_type.ssi_drive_type_sata
                ? GetCommandQueuingTypeDisplay(((SataDrive)drive).NcqSupport, culture)
                : GetCommandQueuingTypeDisplay(false, culture);

        /// <summary>
        /// Displays the drive size in Gibibytes
        /// </summary>
        /// <param name="size">The drive's size in bytes.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDisplaySizeInGibiBytes(ulong size, CultureInfo culture = null)
        {
            // This resolved culture is used for the resource lookup and the number format. The
            // ar-SA check below also looks at the UI culture, so either culture being ar-SA drops
            // the grouping pattern.
            culture ??= CultureInfo.CurrentCulture;

            // For ar-SA the size is shown without the grouping format.
            var isArabicSaudiArabia = CultureInfo.CurrentUICulture.Name.Equals("ar-SA", StringComparison.OrdinalIgnoreCase) || culture.Name.Equals("ar-SA", StringComparison.OrdinalIgnoreCase);
            // The value is rounded to two decimals first. 5,368,709,120 bytes gives 5, so ar-SA
            // shows "5" without forced decimals, while other cultures show "5.00".
            var gibiBytes = ByteValueConverters.ConvertBytesToGibiBytesWithDetails(size);

            return string.Format(culture, ResourceManagerUI.GetString("UT_1_0_54", culture),
                                 isArabicSaudiArabia ? gibiBytes.ToString(culture) : gibiBytes.ToString("#,##0.00", culture));
        }

        /// <summary>
        /// Displays the drive's data cache.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveDataCacheDisplay(this Drive drive, CultureInfo culture = null)
            => GetDriveDataCacheDisplay(drive.WriteCacheEnabled, culture);

        /// <summary>
        /// Displays the drive's data cache.
        /// </summary>
        /// <param name="isWriteCacheEnabled">The drive's write cache.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveDataCacheDisplay(bool isWriteCacheEnabled, CultureInfo culture = null)
        {
            // The same resource texts are used for the controller's RAID on Chip display, so the
            // two fields read alike.
            culture ??= CultureInfo.CurrentCulture;

            return isWriteCacheEnabled
                ? ResourceManagerUI.GetString("UT_1_0_99", culture)
                : ResourceManagerUI.GetString("UT_3_0_38", culture);
        }

        /// <summary>
        /// Translates the data drive's encryption ability attribute.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveEncryptionAbilityDisplay(this Drive drive, CultureInfo culture = null)
            => GetDriveEncryptionAbilityDisplay(drive.EncryptionAbility, culture);

        /// <summary>
        /// Translates the data drive's encryption ability attribute.
        /// </summary>
        /// <param name="driveEncryptionAbility">An instance representing the encryption ability for this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveEncryptionAbilityDisplay(this ssi_encryption_ability driveEncryptionAbility, CultureInfo culture = null)
        {
            // Encryption abilities that are not listed, including new enum values, show the same
            // resource text as an unknown value.
            culture ??= CultureInfo.CurrentCulture;

            return driveEncryptionAbility switch
            {
                ssi_encryption_ability.ssi_encryption_ability_none => ResourceManagerUI.GetString("U_8_6_3", culture),
                ssi_encryption_ability.ssi_encryption_ability_encrypted => ResourceManagerUI.GetString("U_8_6_4", culture),
                ssi_encryption_ability.ssi_encryption_ability_encryptable => ResourceManagerUI.GetString("U_8_6_5", culture),
                _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
            };
        }

        /// <summary>
        /// Translates the data drive's encryption status attribute.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveEncryptionStatusDisplay(this Drive drive, CultureInfo culture = null)
            => GetDriveEncryptionStatusDisplay(drive.EncryptionStatus, culture);

        /// <summary>
        /// Translates the data drive's encryption status attribute.
        /// </summary>
        /// <param name="driveEncryptionStatus">An instance representing the encryption status for this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveEncryptionStatusDisplay(this ssi_encryption_status driveEncryptionStatus, CultureInfo culture = null)
        {
            // Encryption states that are not listed show the same resource text as an unknown
            // value.
            culture ??= CultureInfo.CurrentCulture;

            return driveEncryptionStatus switch
            {
                ssi_encryption_status.ssi_encryption_status_unprotected => ResourceManagerUI.GetString("U_8_6_6", culture),
                ssi_encryption_status.ssi_encryption_status_unlocked => ResourceManagerUI.GetString("U_8_6_7", culture),
                ssi_encryption_status.ssi_encryption_status_locked => ResourceManagerUI.GetString("U_8_6_8", culture),
                _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
            };
        }

        /// <summary>
        /// Displays the location of the drive using the controller manufacturer and drive's bus and port.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="controllerFriendlyName">The descripitve name of the array controller this drive is behind.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveLocationDisplay(this Drive drive, string controllerFriendlyName, CultureInfo culture = null)
        {
            // Drive types that sort after SATA in the enum report their port as the SCSI target.
            // SATA and any lower value use the bus. This rule must match GetDrivePortNumber and
            // GetLocationDisplay.
            return string.Format(culture ?? CultureInfo.CurrentCulture, ResourceManagerUI.GetString("U_8_0_178", culture),
                                 controllerFriendlyName, drive.ScsiAddress.Host, ResourceManagerUI.GetString("I_3_0_2", culture),
                                 (drive.Type > ssi_drive_type.ssi_drive_type_sata) ? drive.ScsiAddress.Target : drive.ScsiAddress.Bus);
        }

        /// <summary>
        /// Retrieves the port number of the appropriate drive type.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <returns>The drive's port number.</returns>
        public static byte GetDrivePortNumber(this Drive drive)
            => (drive.Type > ssi_drive_type.ssi_drive_type_sata) ? drive.ScsiAddress.Target : drive.ScsiAddress.Bus;

        /// <summary>
        /// Displays the drive's status.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveStatusDisplay(this Drive drive, CultureInfo culture = null)
            => GetDriveStatusDisplay(drive.Status, culture);

        /// <summary>
        /// Displays the drive's status.
        /// </summary>
        /// <param name="driveStatus">An instance representing the drive's status.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveStatusDisplay(this ssi_drive_status driveStatus, CultureInfo culture = null)
        {
            // The not-applicable status and any unlisted status both map to the same resource
            // text.
            culture ??= CultureInfo.CurrentCulture;

            return driveStatus switch
            {
                ssi_drive_status.ssi_drive_status_pfa => ResourceManagerUI.GetString("UT_1_0_90", culture),
                ssi_drive_status.ssi_drive_status_online => ResourceManagerUI.GetString("UT_1_0_89", culture),
                ssi_drive_status.ssi_drive_status_unknown => ResourceManagerUI.GetString("UT_1_0_67", culture),
                ssi_drive_status.ssi_drive_status_failed => ResourceManagerUI.GetString("UT_1_0_91", culture),
                ssi_drive_status.ssi_drive_status_device_report_only => ResourceManagerUI.GetString("UT_5_0_3", culture),
                ssi_drive_status.ssi_drive_status_bad_smart => ResourceManagerUI.GetString("UT_1_0_65", culture),
                ssi_drive_status.ssi_drive_status_nta => ResourceManagerUI.GetString("UT_1_0_73", culture),
                ssi_drive_status.ssi_drive_status_non_member => ResourceManagerUI.GetString("UT_5_0_2", culture),
                ssi_drive_status.ssi_drive_status_device_rescue_only => ResourceManagerUI.GetString("UT_8_5_0", culture),
                ssi_drive_status.ssi_drive_status_not_applicable => ResourceManagerUI.GetString("UT_1_0_58", culture),
                _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
            };
        }

        /// <summary>
        /// Provides drive designation type.
        /// </summary>
        /// <param name="drive">An instance representing the configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveUsageDisplay(this Drive drive, CultureInfo culture = null)
            => GetDriveUsageDisplay(drive.Usage, culture);

        /// <summary>
        /// Provides drive designation type.
        /// </summary>
        /// <param name="driveUsage">An instance representing the drive's usage.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetDriveUsageDisplay(this ssi_drive_usage driveUsage, CultureInfo culture = null)
        {
            // Unknown and unlisted usages share one fallback resource text, so they cannot be told
            // apart in the view.
            culture ??= CultureInfo.CurrentCulture;

            return driveUsage switch
            {
                ssi_drive_usage.ssi_drive_usage_not_in_array => ResourceManagerUI.GetString("UT_9_5_67", culture),
                ssi_drive_usage.ssi_drive_usage_data => ResourceManagerUI.GetString("U_8_0_166", culture),
                ssi_drive_usage.ssi_drive_usage_system => ResourceManagerUI.GetString("UT_3_0_60", culture),
                ssi_drive_usage.ssi_drive_usage_cache => ResourceManagerUI.GetString("UT_1_0_93", culture),
                ssi_drive_usage.ssi_drive_usage_journal => ResourceManagerUI.GetString("UT_5_0_1", culture),
                ssi_drive_usage.ssi_drive_usage_unknown => ResourceManagerUI.GetString("UT_1_0_58", culture),
                _ => ResourceManagerUI.GetString("UT_1_0_58", culture)
            };
        }

        /// <summary>
        /// Displays the location of the drive using the controller manufacturer and drive's bus and port.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="controllerFriendlyName">The descripitve name of the array controller this drive is behind.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetLocationDisplay(this Drive drive, string controllerFriendlyName, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;

            // Drives that are not online show the resource placeholder text instead of the host and
            // port numbers. Online drives show the real SCSI host and port, chosen by the same type
            // rule as GetDrivePortNumber.
            return drive.Status != ssi_drive_status.ssi_drive_status_online
                ? string.Format(culture, ResourceManagerUI.GetString("U_8_0_178", culture),
                                controllerFriendlyName,
                                ResourceManagerUI.GetString("UT_1_0_58", culture),
                                ResourceManagerUI.GetString("I_3_0_2", culture),
                                ResourceManagerUI.GetString("UT_1_0_58", culture))
                : string.Format(culture, ResourceManagerUI.GetString("U_8_0_178", culture),
                                controllerFriendlyName, drive.ScsiAddress.Host, ResourceManagerUI.GetString("I_3_0_2", culture),
                                (drive.Type > ssi_drive_type.ssi_drive_type_sata) ? drive.ScsiAddress.Target : drive.ScsiAddress.Bus);
        }

        /// <summary>
        /// Displays the location of the drive using the controller manufacturer and drive's bus and port.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="management">The library handling communication with DAL (datalayer), where several lookup tables exist.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetLocationDisplay(this Drive drive, StorageManagementBase management, CultureInfo culture = null)
            => GetLocationDisplay(drive, management.ControllerDeviceIdToFriendlyName(drive, culture), culture);

        /// <summary>
        /// Device base SATA and NVMe link rate.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetNegotiatedLinkRateDisplay(this Drive drive, CultureInfo culture = null)
        {
            switch (drive.Type)
            {
                case ssi_drive_type.ssi_drive_type_nvme:
                    // A width of zero is treated as unknown, so only the per-lane rate is shown.
                    // For example, rate 8000 with width 4 gives 8 × 4 = 32, while width 0 gives 8.
                    var nvmeSpeed = ((VmdDrive)drive).NegotiatedLinkWidth == 0
                        ? LinkSpeedForNvmeDrive(((VmdDrive)drive).NegotiatedLinkRate)
                        : LinkSpeedForNvmeDrive(((VmdDrive)drive).NegotiatedLinkRate) * ((VmdDrive)drive).NegotiatedLinkWidth;

                    // The value is formatted with the culture's default number format, so a value
                    // such as 2.5 keeps its decimal and uses the culture's decimal separator.
                    return GetNegotiatedLinkRateDisplay(nvmeSpeed, culture);
                case ssi_drive_type.ssi_drive_type_sata:
                    return GetNegotiatedLinkRateDisplay(LinkSpeedForSataDrive(((SataDrive)drive).NegotiatedLinkRate), culture);
                // ATAPI drives, and any type not listed in this switch, fall through to the empty
                // string.
                case ssi_drive_type.ssi_drive_type_atapi:
                    break;
            }

            // An empty result means no link rate applies to this drive type, which is different
            // from a rate of zero.
            return string.Empty;
        }

        /// <summary>
        /// Device base SATA and NVMe link rate.
        /// </summary>
        /// <param name="value">The negotiated link rate</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetNegotiatedLinkRateDisplay(double value, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;

            return string.Format(culture, ResourceManagerUI.GetString("U_8_0_37", culture),
                                 value.ToString(culture));
        }

        /// <summary>
        /// Determines whether the drive is not only part of CPS and is either an NVMe or a VMD pass thru drive.
        /// </summary>
        /// <param name="drive">The drive with relevant data with which to evaluate the value.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetPchConnectedDisplay(this Drive drive, CultureInfo culture = null)
        {
            // Only NVMe drives are cast to VmdDrive. Every other type is shown as not PCH
            // connected.
            return drive.Type == ssi_drive_type.ssi_drive_type_nvme ? GetPchConnectedDisplay((VmdDrive)drive, culture) : GetPchConnectedDisplay(false, culture);
        }

        /// <summary>
        /// Determines whether the drive is not only part of CPS and is either an NVMe or a VMD pass thru drive.
        /// </summary>
        /// <param name="drive">The drive with relevant data with which to evaluate the value.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetPchConnectedDisplay(this VmdDrive drive, CultureInfo culture = null)
            => GetPchConnectedDisplay(drive.PchAttached, culture);

        /// <summary>
        /// Determines based on the information passed in the drive is not only part of CPS and is either an NVMe or a VMD pass thru drive.
        /// </summary>
        /// <param name="isPchConnected">A flag representing whether the drive is either an NVMe or a VMD pass thru drive and not part of CPS.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetPchConnectedDisplay(bool isPchConnected, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;

            return isPchConnected
                ? ResourceManagerUI.GetString("UH_1_0_52", culture)
                : ResourceManagerUI.GetString("UH_1_0_53", culture);
        }

        /// <summary>
        /// Returns the drive's sector size as a contextual string.
        /// </summary>
        /// <param name="blockSize">The sector size to format for display.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetSectorSizeDisplay(uint blockSize, CultureInfo culture = null)
        {
            // The "0,0" pattern pads to at least two digits and adds group separators, so 512
            // shows as "512" and 4096 shows as "4,096" in en-US.
            culture ??= CultureInfo.CurrentCulture;
            return string.Format(culture, ResourceManagerUI.GetString("UT_9_5_66", culture),
                                 blockSize.ToString("0,0", culture));
        }

        /// <summary>
        /// Displays the socket number for which the VMD drive is connected to a CPU's PCI slot.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetSocketNumberDisplay(this Drive drive, CultureInfo culture = null)
            => drive.Type == ssi_drive_type.ssi_drive_type_nvme
                ? GetSocketNumberDisplay((VmdDrive)drive, culture)
                : ResourceManagerUI.GetString("U_8_0_174", culture);

        /// <summary>
        /// Displays the socket number for which the VMD drive is connected to a CPU's PCI slot.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetSocketNumberDisplay(this VmdDrive drive, CultureInfo culture = null)
            => drive.PchAttached ? ResourceManagerUI.GetString("U_8_0_174", culture) : drive.SocketNumber.ToString(culture);

        /// <summary>
        /// Displays the system drive status.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetSystemDriveDisplay(this Drive drive, CultureInfo culture = null)
            => GetSystemDriveDisplay(drive.SystemDrive, culture);

        /// <summary>
        /// Displays the system drive status.
        /// </summary>
        /// <param name="isSystemDrive">A flag represents whether or not the drive is a system drive.</param>
        /// <param name="culture">An optional culture for converting the passed in drive's port</param>
        public static string GetSystemDriveDisplay(bool isSystemDrive, CultureInfo culture = null)
        {
            culture ??= CultureInfo.CurrentCulture;

            return isSystemDrive
                ? ResourceManagerUI.GetString("UT_1_0_80", culture)
                : ResourceManagerUI.GetString("UT_1_0_81", culture);
        }

        /// <summary>
        /// Displays the drives type.
        /// </summary>
        /// <param name="drive">An instance representing the RSTe configuration associated with this drive.</param>
        public static string GetTypeDisplay(this Drive drive)
        {
            // These type names are fixed literals and are not localized. A SATA drive is cast to
            // SataDrive to tell an SSD from an HDD. Unlisted types give an empty string.
            return drive.Type switch
            {
                ssi_drive_type.ssi_drive_type_nvme => "NVMe*",
                ssi_drive_type.ssi_drive_type_sata => ((SataDrive)drive).IsSsd ? "SATA SSD" : "SATA HDD",
                ssi_drive_type.ssi_drive_type_atapi => "ATAPI",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Determines the link speed of NVMe drives.
        /// </summary>
        /// <param name="speed">A passed in drive's link speed setting determined by the IOCTL call.</param>
        public static double LinkSpeedForNvmeDrive(this ssi_pci_link_rate speed) => speed switch
        {
            ssi_pci_link_rate.ssi_pci_link_rate_2500 => 2.5,
            ssi_pci_link_rate.ssi_pci_link_rate_5000 => 5,
            ssi_pci_link_rate.ssi_pci_link_rate_8000 => 8,
            ssi_pci_link_rate.ssi_pci_link_rate_16000 => 16,
            ssi_pci_link_rate.ssi_pci_link_rate_32000 => 32,
            ssi_pci_link_rate.ssi_pci_link_rate_64000 => 64,
            _ => 0
        };

        /// <summary>
        /// Determines the link speed of Sata drives.
        /// </summary>
        /// <param name="speed">A passed in drive's link speed setting determined by the IOCTL call.</param>
        public static double LinkSpeedForSataDrive(this ssi_ata_negotiated_link_rate speed) => speed switch
        {
            ssi_ata_negotiated_link_rate.ssi_ata_negotiated_link_rate_gen1 => 1.5,
            ssi_ata_negotiated_link_rate.ssi_ata_negotiated_link_rate_gen2 => 3,
            ssi_ata_negotiated_link_rate.ssi_ata_negotiated_link_rate_gen3 => 6,
            ssi_ata_negotiated_link_rate.ssi_ata_negotiated_link_rate_16 => 16,
            _ => 0
        };
    }
}
