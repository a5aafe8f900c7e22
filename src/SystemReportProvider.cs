/*
 * Builds a plain-text system report in three sections: operating system and machine facts read
 * through local CIM/WQL queries, software and driver versions, and storage hardware (arrays,
 * volumes, controllers, drives) read from the storage management object given at construction.
 * GatherSystemReport starts the three section builders, awaits them together, optionally puts a
 * report header in front of the first section, and trims each non-empty section's trailing
 * newline. Every label comes from ResourceManagerUI for the requested culture. Only the WMI part
 * does real asynchronous work; the software and hardware builders run synchronously and read the
 * shared management object's Controllers, Volumes and Drives collections.
 */
using System.Text;
using System.Globalization;
using L10N.CultureSupport;
using IAStorCommon.DataConverters;
using System.Security;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Management.Infrastructure;
using System;

namespace IAStorCommon
{
    public class SystemReportProvider
    {
        /// <summary>
        /// Source of every storage fact in the software and hardware sections; it is also passed
        /// back into the member lookups such as GetControllerMemberArrays and
        /// GetVolumeMemberDrives.
        /// </summary>
        private readonly SSI_Managed.StorageManagementBase management;

        /// <summary>
        /// Stores the reference without checking it, so a null value only fails later, when a
        /// section builder first reads Controllers.
        /// </summary>
        public SystemReportProvider(SSI_Managed.StorageManagementBase management) =>
            this.management = management;

        /// <summary>
        /// Joins the localized label and the entry assembly version. When GetEntryAssembly returns
        /// null, the null-conditional chain yields null and the concatenation appends nothing,
        /// leaving only the label.
        /// </summary>
        public static string GetUxVersion(CultureInfo currentCulture) =>
            string.Format(
                ResourceManagerUI.GetString("UT_1_0_17", currentCulture)
                + System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version);

        /// <summary>
        /// Returns the three sections in a fixed order: system at index 0, software at 1, hardware
        /// at 2. Task.WhenAll keeps the order of the task array. The method calls that build the
        /// array already do all the synchronous software and hardware work on the caller's thread,
        /// so only the WMI queries overlap with it.
        /// </summary>
        public async Task<StringBuilder[]> GatherSystemReport(CultureInfo currentCulture, bool insertHeader = false)
        {
            if(currentCulture == null)
            {
                currentCulture = CultureInfo.CurrentCulture;
            }

            // Create an array of Tasks
            Task<StringBuilder>[] sectionTasks = new Task<StringBuilder>[]
            {
                GetSystemInformationAsync(currentCulture, insertHeader),
                GetSoftwareInformationAsync(currentCulture, insertHeader),
                GetHardwareInformationAsync(currentCulture, insertHeader)
            };

            // Run all Tasks concurrently
            StringBuilder[] sections = await Task.WhenAll(sectionTasks).ConfigureAwait(false);

            // The report header goes at index 0 of the system section, ahead of that section's own
            // header, and is followed by two bare "\n" characters rather than Environment.NewLine.
            if (insertHeader)
            {
                sections[0].Insert(0, ResourceManagerUI.GetString("UT_1_0_30", currentCulture) + "\n\n");
            }

            // Each section is built with AppendLine, so it ends with a newline. Dropping it lets
            // callers join sections without a doubled break. Empty sections, such as hardware when
            // there are no controllers, are left alone.
            foreach (StringBuilder section in sections)
            {
                if (section.Length > 0)
                {
                    section.Remove(section.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                }
            }
            return sections;
        }

        /// <summary>
        /// Values under 1000 are printed as whole numbers with one unit label. Larger values are
        /// divided by 1000 as a float and get the second label. For example, 3400 becomes 3.4 in an
        /// invariant-style culture and 3,4 in a culture that uses a decimal comma. 999 stays 999.
        /// </summary>
        private static string FormatSpeed(long speed, CultureInfo currentCulture)
        {
            return (speed < 1000) ? speed.ToString(currentCulture) + ResourceManagerUI.GetString("UT_1_0_75", currentCulture) : (speed / 1000F).ToString(currentCulture) + ResourceManagerUI.GetString("UT_1_0_76", currentCulture);
        }

        /// <summary>
        /// Runs SELECT * on the given class in root\cimv2 through a session on the local machine,
        /// then writes one block per returned instance. With a single resource key, all properties
        /// go on one comma-joined line. Otherwise each property gets its own line, paired by index
        /// with resourceKeys, so resourceKeys must be at least as long as properties. A null
        /// property value prints as N/A.
        /// </summary>
        private static async Task<StringBuilder> GetSystemInformationAsync(string wmiClass, CultureInfo currentCulture, string[] properties, string[] resourceKeys, bool formatSpeed = false)
        {
            // Create a StringBuilder to store the system information
            StringBuilder systemInfo = new();

            // Create a new session
            using CimSession session = CimSession.Create(null);

            // Define the WMI namespace, query dialect, and query expression
            string namespaceName = "root\\cimv2";
            string queryDialect = "WQL";
            string queryExpression = $"SELECT * FROM {wmiClass}";

            // Execute a WQL query
            IEnumerable<CimInstance> queryInstances;
            try
            {
                // The synchronous CIM query is moved off the caller's thread and read in full there,
                // as it runs only when enumerated. A failing query becomes a single error line in
                // the section instead of failing the whole report.
                queryInstances = await Task.Run(() => session.QueryInstances(namespaceName, queryDialect, queryExpression).ToList());
            }
            catch (Exception ex)
            {
                systemInfo.AppendLine($"Error querying WMI: {ex.Message}");
                return systemInfo;
            }

            // Iterate over the results
            foreach (CimInstance queryInstance in queryInstances)
            {
                // Single-key mode gives one line per instance. For example, two processors produce
                // two lines, each reading title, colon, then manufacturer, caption and speed
                // separated by ", ".
                if(resourceKeys.Length == 1)
                {
                    // Merge all values into one line
                    var title = ResourceManagerUI.GetString(resourceKeys[0], currentCulture);
                    var sb = new StringBuilder(title + ": ");
                    foreach (var property in properties)
                    {
                        string value = queryInstance.CimInstanceProperties[property].Value?.ToString() ?? "N/A";
                        // Speed formatting applies only when the flag is set and the property is
                        // MaxClockSpeed. If the value does not parse as a long, for example N/A,
                        // the text is kept unchanged.
                        if (formatSpeed && property == "MaxClockSpeed")
                        {
                            if (long.TryParse(value, out var speed))
                            {
                                value = FormatSpeed(speed, currentCulture);
                            }
                        }
                        sb.Append(value + ", ");
                    }
                    // Trims the trailing separator. If properties were empty, this would instead
                    // cut the ": " after the title, because the builder always starts with at
                    // least those two characters.
                    sb.Length -= 2; // Remove the last ", "
                    systemInfo.AppendLine(sb.ToString());
                }
                else
                {
                    // Multi-key mode writes one "title: value" line for each property of each
                    // instance, so every instance repeats the full label set.
                    for (int i = 0; i < properties.Length; i++)
                    {
                        string value = queryInstance.CimInstanceProperties[properties[i]].Value?.ToString() ?? "N/A";
                        var title = ResourceManagerUI.GetString(resourceKeys[i], currentCulture);
                        systemInfo.AppendLine($"{title}: {value}");
                    }
                }
            }

            return systemInfo;
        }

        /// <summary>
        /// Runs four queries strictly one after another, each awaited before the next starts, and
        /// appends them in a fixed order: operating system, computer system, processor, BIOS. A
        /// failing query contributes only its error line, and the later queries still run. The
        /// method is static and does not touch the management object.
        /// </summary>
        public static async Task<StringBuilder> GetAllSystemInformationAsync(CultureInfo currentCulture)
        {
            StringBuilder info = new();

            // Three key names give three separate lines: caption, version and computer name.
            info.Append(await GetSystemInformationAsync("Win32_OperatingSystem",
                currentCulture, new[] { "Caption", "Version", "CSName" },
                 new[] { "UT_1_0_18", "UT_1_0_19", "UT_1_0_20" }));

            info.Append(await GetSystemInformationAsync("Win32_ComputerSystem",
                currentCulture, new[] { "Manufacturer", "Model" }, new[] { "UT_1_0_21", "UT_1_0_22" }));

            // Passing true turns on MaxClockSpeed formatting. Because there is a single key,
            // manufacturer, caption and speed merge into one line.
            info.Append(await GetSystemInformationAsync("Win32_Processor",
                currentCulture, new[] { "Manufacturer", "Caption", "MaxClockSpeed" }, new[] { "UT_1_0_23" }, true));

            // BIOS manufacturer and version share one line under a single label.
            info.Append(await GetSystemInformationAsync("Win32_BIOS",
                currentCulture, new[] { "Manufacturer", "SMBIOSBIOSVersion" }, new[] { "UT_1_0_24" }));

            return info;
        }

        /// <summary>
        /// Wraps the one WMI gatherer in Task.WhenAll and places the optional section header (a
        /// title line and a blank line) in front of the gathered text.
        /// </summary>
        private static async Task<StringBuilder> GetSystemInformationAsync(CultureInfo currentCulture, bool insertHeader = false)
        {
            Task<StringBuilder>[] wmiTasks = new Task<StringBuilder>[]
           {
                GetAllSystemInformationAsync(currentCulture) // No need for Task.Run because it's async
           };

            // With one task, this just awaits it. Any task added to the array would run alongside
            // it, and its text would be appended in array order.
            StringBuilder[] collection = await Task.WhenAll(wmiTasks).ConfigureAwait(false);
            StringBuilder systemInfo = new();
            if (insertHeader)
            {
                systemInfo.AppendLine(ResourceManagerUI.GetString("H_1_0_235", currentCulture));
                systemInfo.AppendLine();
            }

            foreach (StringBuilder info in collection)
            {
                systemInfo.Append(info);
            }

            return systemInfo;
        }

        /// <summary>
        /// Walks controllers in descending DeviceId and their arrays by name, writing a block for
        /// each array that ends in a blank line. Arrays that have no volumes or no drives are left
        /// out completely.
        /// </summary>
        private StringBuilder GetArrayInformation(CultureInfo currentCulture)
        {
            StringBuilder arrayInfo = new();
            foreach (SSI_Managed.Controller controller in management.Controllers.Values.OrderByDescending(controller => controller.DeviceId))
            {
                foreach(SSI_Managed.Array array in controller.GetControllerMemberArrays(management).OrderBy(array => array.Name))
                {
                    var volumes = array.GetArrayMemberVolumes(management).OrderBy(volume => volume.Name).ToArray();
                    var drives = array.GetArrayMemberDrives(management).OrderBy(drive => drive.ScsiAddress).ToArray();
                    // An array missing either volumes or drives produces no lines at all, not even
                    // its name.
                    if (volumes.Length == 0 || drives.Length == 0)
                    {
                        continue;
                    }

                    arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_53", currentCulture) + array.Name);
                    arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_11", currentCulture) + ArrayConverters.GetDisplayTotalSize(array.TotalSize, currentCulture));
                    arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_36", currentCulture) + ArrayConverters.GetDisplayFreeSize(array.FreeSize, currentCulture));
                    // The count comes from the whole Volumes collection, matched by ArrayId. It is
                    // computed separately from the sorted member list printed below it.
                    var volCount = management.Volumes.Values.Where<SSI_Managed.Volume>(volume => volume.ArrayId.Equals(array.Id)).Count();
                    arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_39", currentCulture) + volCount.ToString());
                    foreach (SSI_Managed.Volume volume in volumes)
                    {
                        arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_38", currentCulture) + volume.Name);
                    }
                    // The drive count is derived the same way, from all drives whose ArrayId
                    // equals this array's Id.
                    var diskCount = management.Drives.Values.Where<SSI_Managed.Drive>(drive => drive.ArrayId.Equals(array.Id)).Count();
                    arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_54", currentCulture) + diskCount.ToString());
                    foreach (SSI_Managed.Drive drive in drives)
                    {
                        arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_38", currentCulture) + drive.SerialNumber);
                    }

                    // The write cache line appears only for arrays on SSI_CT_INTEL controllers.
                    if (controller.Type == SSI_Managed.ssi_controller_type.SSI_CT_INTEL)
                    {
                        arrayInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_35", currentCulture) + ArrayConverters.GetWriteCacheDisplay(array.WriteCacheEnabled, currentCulture));
                    }

                    arrayInfo.AppendLine();
                }
            }

            return arrayInfo;
        }

        /// <summary>
        /// Writes one block per controller, in descending DeviceId order: name and type, volume
        /// names, spare drives, a count of halted member drives, a set of identification fields,
        /// and every drive's serial number. Each block ends with a blank line.
        /// </summary>
        private StringBuilder GetControllerInformation(CultureInfo currentCulture)
        {
            StringBuilder controllerInfo = new();
            foreach (SSI_Managed.Controller controller in management.Controllers.Values.OrderByDescending(controller => controller.DeviceId))
            {
                var volumes = controller.GetControllerMemberVolumes(management).OrderBy(volume => volume.Name).ToArray();

                // The appended U+200E left-to-right mark keeps the controller name's direction
                // intact when the label text is laid out right-to-left.
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_17", currentCulture) + controller.Name + "\u200E");
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_18", currentCulture) + ControllerConverters.GetControllerTypeDisplay(controller, currentCulture));

                // The hardware SKU mode line is written only for SSI_CT_VROC controllers. Its
                // resource string is used as a culture-aware format pattern.
                if(controller.Type == SSI_Managed.ssi_controller_type.SSI_CT_VROC)
                {
                    controllerInfo.AppendLine(string.Format(currentCulture, ResourceManagerUI.GetString("U_5_0_12", currentCulture), ControllerConverters.GetControllerHardwareSkuModeDisplay(controller, currentCulture)));
                }

                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_39", currentCulture) + volumes.Length.ToString());
                foreach (SSI_Managed.Volume volume in volumes)
                {
                    controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_25", currentCulture) + volume.Name);
                }

                var disks = controller.GetControllerMemberDrives(management).OrderBy(drive => drive.ScsiAddress).ToArray();
                // Spares are the controller's drives whose usage is SSI_DU_SPARE. They keep the
                // ScsiAddress order of the drive list.
                var sparedDisks = disks.Where(drive => drive.Usage == SSI_Managed.ssi_drive_usage.SSI_DU_SPARE).ToArray();

                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_22", currentCulture) + sparedDisks.Length.ToString());
                foreach (SSI_Managed.Drive drive in sparedDisks)
                {
                    controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_23", currentCulture) + drive.SerialNumber);
                }

                // Counts drives that are both halted in status and array members in usage. A
                // halted spare is not counted.
                var failedDcoDisks = disks.Where(drive => drive.Status == SSI_Managed.ssi_drive_status.SSI_DS_HALTED && drive.Usage == SSI_Managed.ssi_drive_usage.SSI_DU_MEMBER).Count();

                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_24", currentCulture) + failedDcoDisks.ToString());
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_49", currentCulture) + ControllerConverters.GetControllerRohiDisplay(controller, currentCulture));
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_29", currentCulture) + ControllerConverters.GetControllerVendorIdDisplay(controller, currentCulture));
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_30", currentCulture) + ControllerConverters.GetControllerDeviceIdDisplay(controller, currentCulture));
                controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_43", currentCulture) + ControllerConverters.GetControllerHardwareRevisionDisplay(controller, currentCulture));

                // Lists the serial number of every drive on the controller, spares included, after
                // the identification lines.
                foreach (SSI_Managed.Drive drive in disks)
                {
                    controllerInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_55", currentCulture) + drive.SerialNumber);
                }

                controllerInfo.AppendLine();
            }
            return controllerInfo;
        }

        /// <summary>
        /// Covers every drive in the Drives collection in ScsiAddress order, regardless of
        /// controller. SSI_DT_OPTANE drives get a short three-line block. All other drives get the
        /// full block, which stops after the serial number when the drive is detached.
        /// </summary>
        private StringBuilder GetDriveInformation(CultureInfo currentCulture)
        {
            StringBuilder diskInfo = new();

            foreach (SSI_Managed.Drive drive in management.Drives.Values.OrderBy(drive => drive.ScsiAddress))
            {
                if(drive.Type == SSI_Managed.ssi_drive_type.SSI_DT_OPTANE)
                {
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_5_3_1", currentCulture) + DriveConverters.GetLocationDisplay(drive, management, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_18", currentCulture) + DriveConverters.GetCommandQueuingTypeDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_6", currentCulture) + drive.ModelNumber);
                    diskInfo.AppendLine();
                }
                else
                {
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_37", currentCulture) + DriveConverters.GetLocationDisplay(drive, management, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_1", currentCulture) + DriveConverters.GetDriveStatusDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_18", currentCulture) + DriveConverters.GetTypeDisplay(drive));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_47", currentCulture) + DriveConverters.GetDriveUsageDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_7", currentCulture) + drive.SerialNumber);

                    // A detached drive ends its block here, followed by a blank line. Size, cache,
                    // firmware and the later fields are skipped for it.
                    if (drive.Status == SSI_Managed.ssi_drive_status.SSI_DS_DETACHED)
                    {
                        diskInfo.AppendLine();
                        continue;
                    }

                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_11", currentCulture) + DriveConverters.GetDisplaySizeInGibiBytes(drive.TotalSize, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_10", currentCulture) + DriveConverters.GetSystemDriveDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_35", currentCulture) + DriveConverters.GetDriveDataCacheDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_9", currentCulture) + DriveConverters.GetCommandQueuingTypeDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_6", currentCulture) + drive.ModelNumber);
                    // Whether the port column shows Bus or Target depends on the enum order of
                    // ssi_drive_type. Types up to one past SSI_DT_OPTANE show Bus, and any later
                    // type shows Target.
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_44", currentCulture) + (drive.Type <= SSI_Managed.ssi_drive_type.SSI_DT_OPTANE + 1 ? drive.ScsiAddress.Bus : drive.ScsiAddress.Target).ToString());
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_8", currentCulture) + drive.FirmwareRevision);
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_12", currentCulture) + DriveConverters.GetSectorSizeDisplay(drive.PhysicalBlockSize, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_13", currentCulture) + DriveConverters.GetSectorSizeDisplay(drive.LogicalBlockSize, currentCulture));


                    // The cast assumes every drive whose type is SSI_DT_VMD is a VmdDrive
                    // instance. Any other object with that type would throw InvalidCastException
                    // here.
                    if (drive.Type == SSI_Managed.ssi_drive_type.SSI_DT_VMD)
                    {
                        SSI_Managed.VmdDrive vmdDrive = (SSI_Managed.VmdDrive)drive;
                        diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_0_45", currentCulture) + DriveConverters.GetSocketNumberDisplay(vmdDrive, currentCulture));
                        diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_0_46", currentCulture) + vmdDrive.VmdControllerNumber.ToString());
                        diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_0_47", currentCulture) + vmdDrive.RootPortOffset.ToString());
                        diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_0_48", currentCulture) + vmdDrive.PhysicalSlotNumber.ToString());
                    }

                    // These three lines put two spaces between the label and the value.
                    diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_0_111", currentCulture) + "  " + DriveConverters.GetPchConnectedDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_6_9", currentCulture) + "  " +DriveConverters.GetDriveEncryptionAbilityDisplay(drive, currentCulture));
                    diskInfo.AppendLine(ResourceManagerUI.GetString("U_8_6_10", currentCulture) + "  " + DriveConverters.GetDriveEncryptionStatusDisplay(drive, currentCulture));

                    diskInfo.AppendLine();
                }
            }
            
            return diskInfo;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. It does not read WMI. With no
        /// controllers, the section is fully empty, with no header, and GatherSystemReport then
        /// leaves it untouched.
        /// </summary>
        private Task<StringBuilder> GetHardwareInformationAsync(CultureInfo currentCulture, bool insertHeader = false)
        {
            StringBuilder hardwareInfo = new();

            if (!management.Controllers.Any())
            {
                return Task.FromResult(hardwareInfo);
            }

            if (insertHeader)
            {
                hardwareInfo.AppendLine(ResourceManagerUI.GetString("H_1_0_237", currentCulture));
                hardwareInfo.AppendLine();
            }

            // The section has two parts. Under the first title come arrays and then volumes. Under
            // the second title come controllers and then drives.
            hardwareInfo.AppendLine(ResourceManagerUI.GetString("UT_3_0_16", currentCulture));
            hardwareInfo.AppendLine();

            hardwareInfo.Append(GetArrayInformation(currentCulture));
            hardwareInfo.Append(GetVolumeInformation(currentCulture));

            hardwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_79", currentCulture));
            hardwareInfo.AppendLine();

            hardwareInfo.Append(GetControllerInformation(currentCulture));
            hardwareInfo.Append(GetDriveInformation(currentCulture));

            return Task.FromResult(hardwareInfo);
        }

        /// <summary>
        /// Writes the application version and the culture's native name, then one block per
        /// controller in descending DeviceId order. Intel controllers add the drive limit and the
        /// OS driver version, while VROC controllers show the OS driver version under a different
        /// label. A null driver version prints the label with nothing after it. The task returned
        /// is already complete.
        /// </summary>
        private Task<StringBuilder> GetSoftwareInformationAsync(CultureInfo currentCulture, bool insertHeader = false)
        {
            StringBuilder softwareInfo = new();
            if (insertHeader)
            {
                softwareInfo.AppendLine(ResourceManagerUI.GetString("H_1_0_236", currentCulture));
                softwareInfo.AppendLine();
            }

            // Read once and reused both for the header line and for each controller's block. If it
            // is null, the affected lines show only their labels.
            System.Version uxVersion = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version;

            softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_17", currentCulture) + uxVersion);
            softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_32", currentCulture) + currentCulture.NativeName);

            foreach (SSI_Managed.Controller controller in management.Controllers.Values.OrderByDescending(controller => controller.DeviceId))
            {
                softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_25", currentCulture) + ControllerConverters.ControllerDeviceIdToFriendlyName(controller, currentCulture));

                if (controller.Type == SSI_Managed.ssi_controller_type.SSI_CT_INTEL)
                {
                    softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_26", currentCulture) + controller.MaxDrivesPerController.ToString());
                    softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_28", currentCulture) + controller.OsDriverVersion?.ToString());
                }
                else if (controller.Type == SSI_Managed.ssi_controller_type.SSI_CT_VROC)
                {
                    softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_5_0_7", currentCulture) + controller.OsDriverVersion?.ToString());
                }

                softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_34", currentCulture) + uxVersion);
                softwareInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_27", currentCulture) + controller.PreosDriverVersion?.ToString());
            }
            return Task.FromResult(softwareInfo);
        }

        /// <summary>
        /// Walks controllers in descending DeviceId and their volumes by name, writing one block
        /// per volume that ends in a blank line. The status, RAID level, size, system flag and
        /// strip size lines are always present. The remaining lines depend on controller type and
        /// RAID level.
        /// </summary>
        private StringBuilder GetVolumeInformation(CultureInfo currentCulture)
        {
            StringBuilder volumeInfo = new();
            foreach (SSI_Managed.Controller controller in management.Controllers.Values.OrderByDescending(controller => controller.DeviceId))
            {
                foreach(SSI_Managed.Volume volume in controller.GetControllerMemberVolumes(management).OrderBy(volume => volume.Name))
                {
                    var disks = volume.GetVolumeMemberDrives(management).ToArray();

                    // Skipping volumes with no member drives also protects the Max call below,
                    // which throws on an empty sequence.
                    if (disks.Length == 0)
                    {
                        continue;
                    }

                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_49", currentCulture) + volume.Name);
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_1", currentCulture) + VolumeConverters.GetVolumeStatusDisplay(volume, currentCulture));
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_43", currentCulture) + VolumeConverters.GetVolumeRaidLevelDisplay(volume, currentCulture));
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_11", currentCulture) + VolumeConverters.GetDisplayTotalSize(volume, currentCulture));
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_41", currentCulture) + VolumeConverters.GetSystemVolumeDisplay(volume, currentCulture));
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_44", currentCulture) + VolumeConverters.GetStripSizeVolumeDisplay(volume, currentCulture));

                    // The volume cache line is written only for SSI_CT_INTEL controllers.
                    if (controller.Type == SSI_Managed.ssi_controller_type.SSI_CT_INTEL)
                    {
                        volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_42", currentCulture) + VolumeConverters.GetVolumeCacheDisplay(volume, currentCulture));
                    }

                    // Every RAID level except RAID1 reports whether the volume is initialized.
                    if (volume.RaidLevel != SSI_Managed.ssi_raid_level.SSI_RL_RAID1)
                    {
                        volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_9_5_61", currentCulture) + VolumeConverters.GetInitializedDisplay(volume, currentCulture));
                    }

                    // Only RAID5 volumes add the write-hole line and the count of verify errors.
                    // The bad-block count that follows is written for every level.
                    if (volume.RaidLevel == SSI_Managed.ssi_raid_level.SSI_RL_RAID5)
                    {
                        volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_5_0_8", currentCulture) + VolumeConverters.RaidWriteHoleDisplay(volume, currentCulture));
                        volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_9_5_62", currentCulture) + volume.VerifyErrors.ToString());
                    }

                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_9_5_63", currentCulture) + volume.VerifyBadBlocks.ToString());
                    // Shows the largest physical block size among the member drives. For example,
                    // members of 512 and 4096 bytes show 4096. The logical size on the next line
                    // comes from the volume itself.
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_12", currentCulture) + VolumeConverters.GetSectorSizeDisplay(disks.Max(drive => drive.PhysicalBlockSize), currentCulture));
                    volumeInfo.AppendLine(ResourceManagerUI.GetString("UT_1_0_13", currentCulture) + VolumeConverters.GetSectorSizeDisplay(volume.LogicalBlockSize, currentCulture));


                    volumeInfo.AppendLine();
                }
            }
            return volumeInfo;
        }
    }
}
