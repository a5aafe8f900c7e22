/*
 * Extension methods that answer membership questions over the Drives, Volumes, Arrays and
 * Controllers dictionaries of a StorageManagementBase. Each Get method filters one dictionary's
 * Values with a matching Is predicate. Array and volume membership compares ArrayId values.
 * Controller membership goes through IsControllerMember. The Where filters are deferred, so they
 * run against the dictionaries each time the result is enumerated, not when the method is called.
 */
using System.Collections.Generic;
using System.Linq;
using SSI_Managed;
using Array = SSI_Managed.Array;
using Guid = SSI_Managed.Guid;

namespace IAStorCommon
{
    public static class ManagementExtensions
    {
        public static IEnumerable<Drive> GetArrayMemberDrives(
            this Array array,
            StorageManagementBase management)
        {
            return management.Drives.Values.Where(drive => drive.IsMemberDrive(array));
        }

        public static IEnumerable<Volume> GetArrayMemberVolumes(
            this Array array,
            StorageManagementBase management)
        {
            return management.Volumes.Values.Where(volume => volume.IsMemberVolume(array));
        }

        /// <summary>
        /// An array belongs to the controller under the two-way test in IsControllerMember, applied
        /// to the array's ControllerId.
        /// </summary>
        public static IEnumerable<Array> GetControllerMemberArrays(
            this Controller controller,
            StorageManagementBase management)
        {
            return management.Arrays.Values.Where(array => array.IsMemberArray(management, controller));
        }

        public static IEnumerable<Drive> GetControllerMemberDrives(
            this Controller controller,
            StorageManagementBase management)
        {
            return management.Drives.Values.Where(drive => drive.IsMemberDrive(management, controller));
        }

        public static IEnumerable<Volume> GetControllerMemberVolumes(
           this Controller controller,
           StorageManagementBase management)
        {
            return management.Volumes.Values.Where(volume => volume.IsMemberVolume(management, controller));
        }

        /// <summary>
        /// Controllers are chosen by their Type value, not by their runtime type.
        /// </summary>
        public static IEnumerable<VmdController> GetVmdControllers(this StorageManagementBase management)
        {
            // Only the VMD controllers are kept, and each of them is a VmdController, so the cast
            // holds.
            return management.Controllers.Values.Where(
                    controller => controller.Type == ssi_controller_type.ssi_controller_type_vmd)
                .Select(controller => (VmdController)controller);
        }

        /// <summary>
        /// Drives are matched to the volume's array, not to the volume itself, so two volumes that
        /// share one array return the same set of drives.
        /// </summary>
        public static IEnumerable<Drive> GetVolumeMemberDrives(
            this Volume volume,
            StorageManagementBase management)
        {
            return management.Drives.Values.Where(drive => drive.IsMemberDrive(volume));
        }

        /// <summary>
        /// True when the GUID, looked up in ControllerGuidToDeviceId, gives the controller's
        /// DeviceId, or when the GUID equals the controller's Id; the map lookup runs first, so the
        /// Id comparison is reached only after a lookup that gives a different device ID.
        /// </summary>
        public static bool IsControllerMember(Guid controllerId,
                                              StorageManagementBase management,
                                              Controller controller) => management.ControllerGuidToDeviceId[controllerId]
                                                                        == controller.DeviceId
                                                                        || controllerId.Equals(controller.Id);

        public static bool IsMemberArray(this Array array,
                                         StorageManagementBase management,
                                         Controller controller)
        {
            return IsControllerMember(array.ControllerId, management, controller);
        }

        public static bool IsMemberDrive(this Drive drive, Array array)
        {
            return drive.ArrayId.Equals(array.Id);
        }

        /// <summary>
        /// Compares ArrayId on both sides, so a drive counts for a volume whenever they sit on the
        /// same array.
        /// </summary>
        public static bool IsMemberDrive(this Drive drive, Volume volume)
        {
            return drive.ArrayId.Equals(volume.ArrayId);
        }

        public static bool IsMemberDrive(this Drive drive,
                                         StorageManagementBase management,
                                         Controller controller)
        {
            return IsControllerMember(drive.ControllerId, management, controller);
        }

        public static bool IsMemberVolume(this Volume volume,
                                          StorageManagementBase management,
                                          Controller controller)
        {
            return IsControllerMember(volume.ControllerId, management, controller);
        }

        /// <summary>
        /// Same test as IsMemberDrive(Drive, Array), applied to a volume's ArrayId.
        /// </summary>
        public static bool IsMemberVolume(this Volume volume, Array array)
        {
            return volume.ArrayId.Equals(array.Id);
        }
    }
}
