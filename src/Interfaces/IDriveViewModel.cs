/*
 * Declares the display strings a view shows for one drive, plus the Drive itself as Model; the
 * last four members carry default bodies.
 */
using SSI_Managed;

namespace IAStorCommon.Interfaces
{
    /// <summary>
    /// Display values of a drive shown in the user interface.
    /// </summary>
    public interface IDriveViewModel
    {
        string CommandQueuing { get; }

        string DriveDataCache { get; }

        string DriveId { get; }

        string IsPchConnected { get; }

        string Location { get; }

        string LogicalSectorSize { get; }

        Drive Model { get; }

        string NegotiatedLinkRate { get; }

        string PhysicalSectorSize { get; }

        string Status { get; }

        string SystemDrive { get; }

        string TotalSize { get; }

        string Type { get; }

        string Usage { get; }

        /// <summary>
        /// These are default interface implementations, so a type that does not declare its own
        /// PhysicalSlotNumber, RootPortOffset, SocketNumber or VmdControllerNumber returns an empty
        /// string for them.
        /// </summary>
        public string PhysicalSlotNumber => string.Empty;

        public string RootPortOffset => string.Empty;

        public string SocketNumber => string.Empty;

        public string VmdControllerNumber => string.Empty;
    }
}
