/*
 * xUnit tests that pin down the display texts which the converter extension methods build for
 * controllers, drives, volumes, arrays and severities. Several tests read objects from a
 * TestStorage fixture by device id, serial number or name, while others build a single object or
 * pass raw numbers. All of them compare against TestStorage's culture, except one size check that
 * also uses ar-SA. The expected strings fix the unit rules: byte counts become gibibytes labelled
 * GB, and progress and link rates are derived from raw counts. The last test checks that the
 * membership queries follow the id links between controllers, arrays, volumes and drives.
 */
using System.Globalization;
using IAStorCommon.DataConverters;
using SSI_Managed;
using Xunit;

namespace IAStorCommon.Tests;

public class ConverterTests
{
    /// <summary>
    /// Every expected text below is written for this culture: comma thousands separators and a dot
    /// as the decimal mark, as in "1,024.00 GB".
    /// </summary>
    private static readonly CultureInfo Culture = TestStorage.Culture;

    [Fact]
    public void ControllerDisplayTextComesFromTheController()
    {
        var storage = new TestStorage();
        Controller vmd = storage.Management.Controllers[0x467F];
        Controller sata = storage.Management.Controllers[0x2822];

        // The friendly names match the SupportedControllers table keyed by PCI device id, and an
        // id that is missing from it, such as 0x1234, gives "Unknown".
        Assert.Equal("NVMe RAID controller (VMD)", vmd.ControllerDeviceIdToFriendlyName(Culture));
        Assert.Equal("SATA RAID controller", storage.Management.ControllerDeviceIdToFriendlyName(storage.Drive("SA0001"), Culture));
        Assert.Equal("Unknown", ControllerConverters.ControllerDeviceIdToFriendlyName(0x1234, Culture));
        Assert.Equal("NVMe RAID (VMD)", vmd.GetControllerTypeDisplay(Culture));
        Assert.Equal("SATA RAID", sata.GetControllerTypeDisplay(Culture));
        Assert.Equal("Premium", vmd.GetControllerHardwareSkuModeDisplay(Culture));
        Assert.Equal("Unknown", sata.GetControllerHardwareSkuModeDisplay(Culture));
        // Ids are shown as four hex digits with no prefix: device id 0x2822 gives "2822".
        Assert.Equal("8086", sata.GetControllerVendorIdDisplay(Culture));
        Assert.Equal("2822", sata.GetControllerDeviceIdDisplay(Culture));
        Assert.Equal("17", sata.GetControllerHardwareRevisionDisplay(Culture));
        Assert.Equal("Enabled", sata.GetControllerRohiDisplay(Culture));
    }

    [Fact]
    public void PremiumSkuOfANonProductionControllerIsForEvaluationOnly()
    {
        var vmd = new VmdController { Type = ssi_controller_type.SSI_CT_VROC, SkuMode = ssi_sku_mode.ssi_sku_mode_premium, NonProduction = true };

        // A premium SKU with NonProduction set gains the evaluation-only suffix, while the
        // fixture's VMD controller in the test above shows plain "Premium".
        Assert.Equal("Premium - for evaluation only", vmd.GetControllerHardwareSkuModeDisplay(Culture));
    }

    [Fact]
    public void DriveDisplayTextComesFromTheDrive()
    {
        var storage = new TestStorage();
        Drive sata = storage.Drive("SA0002");
        var nvme = (VmdDrive)storage.Drive("NV0002");

        Assert.Equal("Online", sata.GetDriveStatusDisplay(Culture));
        Assert.Equal("Array member", sata.GetDriveUsageDisplay(Culture));
        Assert.Equal("SATA HDD", sata.GetTypeDisplay());
        Assert.Equal("NVMe*", nvme.GetTypeDisplay());
        Assert.Equal("SATA RAID controller 0, Port 1", sata.GetLocationDisplay(storage.Management, Culture));
        Assert.Equal("NVMe RAID controller (VMD) 1, Port 1", nvme.GetDriveLocationDisplay("NVMe RAID controller (VMD)", Culture));
        Assert.Equal((byte)1, nvme.GetDrivePortNumber());
        Assert.Equal("6 Gb/s", sata.GetNegotiatedLinkRateDisplay(Culture));
        Assert.Equal("NCQ", sata.GetCommandQueuingTypeDisplay(Culture));
        Assert.Equal("None", nvme.GetCommandQueuingTypeDisplay(Culture));
        Assert.Equal("Enabled", sata.GetDriveDataCacheDisplay(Culture));
        Assert.Equal("Not connected to the PCH", nvme.GetPchConnectedDisplay(Culture));
        Assert.Equal("0", nvme.GetSocketNumberDisplay(Culture));
        // A SATA drive has no socket, so the text is "Not applicable" rather than a number.
        Assert.Equal("Not applicable", sata.GetSocketNumberDisplay(Culture));
        Assert.Equal("Encryptable", nvme.GetDriveEncryptionAbilityDisplay(Culture));
        Assert.Equal("Unlocked", nvme.GetDriveEncryptionStatusDisplay(Culture));
        Assert.Equal("931.51 GB", DriveConverters.GetDisplaySizeInGibiBytes(sata.TotalSize, Culture));
        Assert.Equal("4,096 bytes", DriveConverters.GetSectorSizeDisplay(sata.PhysicalBlockSize, Culture));
        Assert.Equal("No", sata.GetSystemDriveDisplay(Culture));
    }

    [Fact]
    public void LocationOfADriveThatIsNotOnlineIsUnknown()
    {
        var storage = new TestStorage();
        Drive drive = storage.Drive("SA0002");
        drive.Status = ssi_drive_status.ssi_drive_status_failed;

        // Once the drive is not online, both the controller number and the port fall back to
        // "Unknown", while the controller name stays.
        Assert.Equal("SATA RAID controller Unknown, Port Unknown", drive.GetLocationDisplay(storage.Management, Culture));
    }

    [Fact]
    public void NvmeLinkRateIsPerLaneWhenTheWidthIsUnknown()
    {
        var drive = new VmdDrive { Type = ssi_drive_type.ssi_drive_type_nvme, NegotiatedLinkRate = ssi_pci_link_rate.ssi_pci_link_rate_8000, NegotiatedLinkWidth = 4 };
        // Rate 8000 is 8 Gb/s per lane, and width 4 gives 4 × 8 = 32 Gb/s; with width 0 only the
        // per-lane 8 Gb/s is shown.
        Assert.Equal("32 Gb/s", drive.GetNegotiatedLinkRateDisplay(Culture));

        drive.NegotiatedLinkWidth = 0;
        Assert.Equal("8 Gb/s", drive.GetNegotiatedLinkRateDisplay(Culture));
    }

    [Fact]
    public void SizeInArabicSaudiArabiaHasNoForcedDecimals()
    {
        // 5368709120 bytes is exactly 5 × 2^30, or 5 GiB; ar-SA shows it with no decimals, while
        // the test culture pads it to "5.00".
        Assert.Equal("5 GB", DriveConverters.GetDisplaySizeInGibiBytes(5368709120, CultureInfo.GetCultureInfo("ar-SA")));
        Assert.Equal("5.00 GB", DriveConverters.GetDisplaySizeInGibiBytes(5368709120, Culture));
    }

    [Fact]
    public void VolumeDisplayTextComesFromTheVolume()
    {
        Volume parity = new TestStorage().Volume("Parity");

        Assert.Equal("400.00 GB", parity.GetDisplayTotalSize(Culture));
        Assert.Equal("Normal", parity.GetVolumeStatusDisplay(Culture));
        Assert.Equal("RAID 5", parity.GetVolumeRaidLevelDisplay(Culture));
        Assert.Equal("128 KB", parity.GetStripSizeVolumeDisplay(Culture));
        Assert.Equal("Disabled", parity.GetVolumeCacheDisplay(Culture));
        Assert.Equal("Journaling drive", parity.RaidWriteHoleDisplay(Culture));
        Assert.Equal("Yes", parity.GetInitializedDisplay(Culture));
        Assert.Equal("No", parity.GetSystemVolumeDisplay(Culture));
        Assert.Equal("512 bytes", VolumeConverters.GetSectorSizeDisplay(parity.LogicalBlockSize, Culture));
        Assert.Equal("99% of the volume is lost because of discontinued SATA devices.", VolumeConverters.GetDisplayVolumePercentage(99, Culture));

        parity.State = ssi_volume_state.SSI_VOLUME_STATE_REBUILD;
        // 4587 / 65535 × 100 ≈ 6.9993 is shown as 7, so the percentage is rounded rather than cut
        // to 6.
        parity.MigrationProgress = 4587;
        Assert.Equal("Rebuilding 7%", parity.GetVolumeStatusDisplay(Culture));

        // Of these two states, only verify may be cancelled; the state icon shows for degraded
        // with data loss but not for normal.
        Assert.True(ssi_volume_state.SSI_VOLUME_STATE_VERIFY.GetVolumeCanCancelAction());
        Assert.False(ssi_volume_state.SSI_VOLUME_STATE_REBUILD.GetVolumeCanCancelAction());
        Assert.True(ssi_volume_state.SSI_VOLUME_STATE_DEGRADED_DATA_LOSS.GetVolumeShowStateIcon());
        Assert.False(ssi_volume_state.SSI_VOLUME_STATE_NORMAL.GetVolumeShowStateIcon());
    }

    [Fact]
    public void StripSizesUpTo256AreInKilobytesAndLargerOnesInMegabytes()
    {
        // The shown size is twice the enum number: 256 gives 512 KB, and 512 gives 1,024 KB,
        // printed as 1 MB; zero has no size and gives "Unknown".
        Assert.Equal("512 KB", ((ssi_strip_size)256).GetStripSizeVolumeDisplay(Culture));
        Assert.Equal("1 MB", ((ssi_strip_size)512).GetStripSizeVolumeDisplay(Culture));
        Assert.Equal("Unknown", ssi_strip_size.SSI_STRIP_SIZE_0.GetStripSizeVolumeDisplay(Culture));
    }

    [Fact]
    public void ArrayAndByteSizesAreInGibibytes()
    {
        // As the last two assertions confirm, MinJdDriveSize is 1.5 GiB, which is 1536 MiB or
        // 1,610,612,736 bytes; 1UL << 40 is 1,024 GiB.
        Assert.Equal("1.50 GB", ArrayConverters.GetDisplayFreeSize(Constants.MinJdDriveSize, Culture));
        Assert.Equal("1,024.00 GB", ArrayConverters.GetDisplayTotalSize(1UL << 40, Culture));
        Assert.Equal("On", ArrayConverters.GetWriteCacheDisplay(true, Culture));
        Assert.Equal(1.5, ByteValueConverters.ConvertBytesToGibiBytesWithDetails(Constants.MinJdDriveSize));
        Assert.Equal(1536UL, ByteValueConverters.ConvertBytesToMebiBytes(Constants.MinJdDriveSize));
    }

    [Fact]
    public void SeverityNamesAreLocalized()
    {
        Assert.Equal("Information", EventSeverity.Information.NotificationSeverityToString(Culture));
        Assert.Equal("Warning", EventSeverity.Warning.NotificationSeverityToString(Culture));
        Assert.Equal("Error", EventSeverity.Error.NotificationSeverityToString(Culture));
        // None has no severity name of its own, so it falls back to the unknown-value text.
        Assert.Equal("Unknown", EventSeverity.None.NotificationSeverityToString(Culture));
    }

    [Fact]
    public void MembershipFollowsTheIds()
    {
        var storage = new TestStorage();
        StorageManagementBase management = storage.Management;
        SSI_Managed.Array vmdArray = management.Arrays[TestStorage.IdOf("a1")];
        Controller sata = management.Controllers[0x2822];

        // Order() sorts the names so that the checks don't depend on the enumeration order of the
        // maps; the single-item array list needs no sorting.
        Assert.Equal(new[] { "NV0001", "NV0002", "NV0003" }, vmdArray.GetArrayMemberDrives(management).Select(drive => drive.SerialNumber).Order());
        Assert.Equal(new[] { "Mirror", "Parity" }, vmdArray.GetArrayMemberVolumes(management).Select(volume => volume.Name).Order());
        Assert.Equal(new[] { "Array_0001" }, sata.GetControllerMemberArrays(management).Select(array => array.Name));
        Assert.Equal(new[] { "SA0001", "SA0002", "SA0003", "SA0004" }, sata.GetControllerMemberDrives(management).Select(drive => drive.SerialNumber).Order());
        Assert.Equal(new[] { "Data", "System" }, sata.GetControllerMemberVolumes(management).Select(volume => volume.Name).Order());
        Assert.Equal(new[] { "NV0001", "NV0002", "NV0003" }, storage.Volume("Parity").GetVolumeMemberDrives(management).Select(drive => drive.SerialNumber).Order());
        // In this fixture only the controller with device id 0x467F counts as a VMD controller.
        Assert.Equal(new ushort[] { 0x467F }, management.GetVmdControllers().Select(controller => controller.DeviceId));
    }
}
