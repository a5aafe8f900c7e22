/*
 * Records an event about a drive or volume (severity, type, time, related object id and a list of
 * string arguments) and turns it into a localized message. Static factory methods fill Data in one
 * of three layouts: a volume's name; a drive's type, host and port; or a drive's type and usage,
 * with enum values stored as decimal strings. GetMessage reads that layout back, choosing a
 * resource format by Type and, for drive events, by how many Data items there are. Instances
 * compare by value and round-trip through XML, where ReadXml expects elements in the order
 * WriteXml writes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IAStorCommon.DataConverters;
using CultureSupport = L10N.CultureSupport;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

namespace IAStorCommon
{
    /// <summary>
    /// Event with value equality over all five stored members and hand-written XML serialization;
    /// its properties are set only by the constructors and by ReadXml.
    /// </summary>
    [DataContract]
    public class StorageEvent : IEquatable<StorageEvent>, IXmlSerializable
    {
        /// <summary>
        ///     This constructor is required for De-Serializing.
        /// </summary>
        public StorageEvent()
        {
            // Id and Data start non-null so Equals, GetHashCode and ReadXml can use them directly;
            // ReadXml appends to this list, so it should be called on a fresh instance.
            Id = string.Empty;
            Data = new List<string>();
        }

        /// <summary>
        ///     Represents an instance of a <see cref="StorageEvent" />.
        /// </summary>
        public StorageEvent(EventSeverity severity, EventType type, Guid relatedObjectId, params string[] data)
        {
            Severity = severity;
            Type = type;
            // Local time is stored, and WriteXml and ReadXml also use the local serialization
            // mode, so a round trip keeps the value as local time.
            TimeOccurred = DateTime.Now;
            Id = relatedObjectId.ToString();
            // The arguments are copied into a new list, so later changes to the caller's array do
            // not affect the event.
            Data = data.ToList();
        }

        /// <summary>
        /// Message arguments, in the layout set by the private factory helpers; GetMessage depends
        /// on both their count and their order.
        /// </summary>
        [DataMember]
        public List<string> Data { get; private set; }

        [DataMember]
        public string Id { get; private set; }

        /// <summary>
        /// True only for an event that still has every default: empty Id and Data, default Severity
        /// and Type, and DateTime.MinValue as its time; the public constructor stamps the current
        /// time, so its events are not empty in practice.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Equals(Empty);
            }
        }

        [DataMember]
        public EventSeverity Severity { get; private set; }

        [DataMember]
        public DateTime TimeOccurred { get; private set; }

        [DataMember]
        public EventType Type { get; private set; }

        /// <summary>
        /// Reference value for IsEmpty, built by the parameterless constructor; comparison is by
        /// value, so other unfilled instances also count as empty.
        /// </summary>
        public static readonly StorageEvent Empty = new StorageEvent();

        /// <summary>
        /// Drive factories share two helpers: location events store three Data items and usage
        /// events store two, which is what GetMessage's length checks rely on.
        /// </summary>
        public static StorageEvent CreateDriveFailedEvent(Drive drive)
        {
            return CreateDriveLocationEvent(EventSeverity.Error, EventType.DriveFailed, drive);
        }

        public static StorageEvent CreateDriveMissingEvent(Drive drive)
        {
            return CreateDriveUsageEvent(EventSeverity.Information, EventType.DriveMissing, drive);
        }

        public static StorageEvent CreateDriveSmartEvent(Drive drive)
        {
            return CreateDriveLocationEvent(EventSeverity.Warning, EventType.DriveSmart, drive);
        }

        public static StorageEvent CreateJournalingDriveFailedEvent(Drive drive)
        {
            return CreateDriveLocationEvent(EventSeverity.Error, EventType.JournalingDriveFailed, drive);
        }

        public static StorageEvent CreateNewDriveAddedEvent(Drive drive)
        {
            return CreateDriveLocationEvent(EventSeverity.Information, EventType.DriveAdded, drive);
        }

        public static StorageEvent CreateRemovedDriveEvent(Drive drive)
        {
            return CreateDriveUsageEvent(EventSeverity.Information, EventType.DriveRemoved, drive);
        }

        /// <summary>
        /// Volume factories store only the volume name, which GetMessage passes as the single
        /// format argument.
        /// </summary>
        public static StorageEvent CreateVolumeCreatedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeCreated, volume);
        }

        public static StorageEvent CreateVolumeDegradedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Warning, EventType.VolumeDegraded, volume);
        }

        public static StorageEvent CreateVolumeDeletedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeDeleted, volume);
        }

        public static StorageEvent CreateVolumeFailedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Error, EventType.VolumeFailed, volume);
        }

        public static StorageEvent CreateVolumeInitializationCompleteEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeInitializeComplete, volume);
        }

        public static StorageEvent CreateVolumeInitializationStartedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeInitializeStarted, volume);
        }

        public static StorageEvent CreateVolumeMigrationCompleteEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeMigrationComplete, volume);
        }

        public static StorageEvent CreateVolumeMigrationStartedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeMigrationStarted, volume);
        }

        public static StorageEvent CreateVolumeRebuildCompleteEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeRebuildComplete, volume);
        }

        public static StorageEvent CreateVolumeRebuildStartedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeRebuildStarted, volume);
        }

        public static StorageEvent CreateVolumeVerifyAndRepairCompletedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeVerifyAndFixStop, volume);
        }

        public static StorageEvent CreateVolumeVerifyAndRepairStartedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeVerifyAndFixStarted, volume);
        }

        public static StorageEvent CreateVolumeVerifyCompletedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeVerifyStop, volume);
        }

        public static StorageEvent CreateVolumeVerifyStartedEvent(Volume volume)
        {
            return CreateVolumeEvent(EventSeverity.Information, EventType.VolumeVerifyStarted, volume);
        }

        /// <summary>
        /// Looks up the localized string for the culture; no formatting is applied.
        /// </summary>
        public static string GetTrialExpiredMessage(CultureInfo cultureInfo)
        {
            return CultureSupport.ResourceManagerUI.GetString("I_5_2_1", cultureInfo);
        }

        /// <summary>
        /// The day count is the only format argument, so it fills placeholder {0} of the resource
        /// string.
        /// </summary>
        public static string GetTrialStartedMessage(ushort remainingTrialDays, CultureInfo cultureInfo)
        {
            return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_5_2_0", cultureInfo), remainingTrialDays);
        }

        /// <summary>
        /// Data is compared element by element in order, and TimeOccurred by its DateTime value, so
        /// two events made at different moments are not equal even if everything else matches.
        /// </summary>
        public bool Equals(StorageEvent other)
        {
            return other != null
                   && Id.Equals(other.Id)
                   && Data.SequenceEqual(other.Data)
                   && Severity == other.Severity
                   && TimeOccurred.Equals(other.TimeOccurred)
                   && Type == other.Type;
        }

        /// <summary>
        /// Any object that is not a StorageEvent, including null, is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is StorageEvent e && Equals(e);
        }

        public override int GetHashCode()
        {
            // Data is hashed by its contents, as Equals compares it.
            return HashCode.Combine(Id, string.Join("\n", Data), (int) Severity, TimeOccurred, (int) Type);
        }

        /// <summary>
        /// Volume types and StartedEventManager format with all Data items; the remaining types are
        /// treated as drive events whose first item is a numeric drive type. For example, Type
        /// DriveAdded with Data ["2", "0", "3"] formats the drive type from byte 2 and a location
        /// from controller 0 and port 3. A Type with no matching branch throws.
        /// </summary>
        public string GetMessage(CultureInfo cultureInfo)
        {
            // Copying into an object array makes string.Format receive each item as its own
            // argument rather than the whole list as one argument.
            object[] data = [.. Data];

            if (Type == EventType.VolumeCreated)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_19", cultureInfo), data);
            }

            if (Type == EventType.VolumeFailed)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("DM_1_0_11", cultureInfo), data);
            }

            if (Type == EventType.VolumeInitializeComplete)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_29", cultureInfo), data);
            }

            if (Type == EventType.VolumeRebuildStarted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_20", cultureInfo), data);
            }

            if (Type == EventType.VolumeRebuildComplete)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_21", cultureInfo), data);
            }

            if (Type == EventType.VolumeVerifyStarted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_22", cultureInfo), data);
            }

            if (Type == EventType.VolumeVerifyStop)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_23", cultureInfo), data);
            }

            if (Type == EventType.VolumeVerifyAndFixStarted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_24", cultureInfo), data);
            }

            if (Type == EventType.VolumeVerifyAndFixStop)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_25", cultureInfo), data);
            }

            if (Type == EventType.VolumeMigrationStarted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_26", cultureInfo), data);
            }

            if (Type == EventType.VolumeMigrationComplete)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_27", cultureInfo), data);
            }

            if (Type == EventType.VolumeInitializeStarted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_28", cultureInfo), data);
            }

            if (Type == EventType.VolumeDegraded)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("DM_1_0_14", cultureInfo), data);
            }

            if (Type == EventType.VolumeDeleted)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_36", cultureInfo), data);
            }

            if (Type == EventType.StartedEventManager)
            {
                return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("DM_1_0_1", cultureInfo), data);
            }

            // Computed before the length checks because both drive layouts start with the drive
            // type; Convert.ToByte parses the string, so a non-numeric item or one above 255
            // throws.
            string driveType = GetDriveType(Convert.ToByte(data[0] ?? 0), cultureInfo);

            // Three items mean type, host and port, the layout written by
            // CreateDriveLocationEvent.
            if (data.Length == 3)
            {
                string driveLocation = GetDriveLocation(Convert.ToByte(data[1] ?? 0), Convert.ToByte(data[2] ?? 0), cultureInfo);

                if (Type == EventType.DriveAdded)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_10", cultureInfo), driveType, driveLocation);
                }
                if (Type == EventType.DriveFailed)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_11", cultureInfo), driveType, driveLocation);
                }
                if (Type == EventType.DriveSmart)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_14", cultureInfo), driveType, driveLocation);
                }
                if (Type == EventType.JournalingDriveFailed)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_5_0_1", cultureInfo), driveType, driveLocation);
                }
            }

            // Two items mean type and usage, the layout written by CreateDriveUsageEvent.
            if (data.Length == 2)
            {
                string driveUsage = GetDriveUsage(Convert.ToByte(data[1] ?? 0), cultureInfo);

                if (Type == EventType.DriveMissing)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_12", cultureInfo), driveType, driveUsage);
                }
                if (Type == EventType.DriveRemoved)
                {
                    return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("I_1_0_13", cultureInfo), driveType, driveUsage);
                }
            }

            // Reached for any drive type whose Data count does not match its layout, for example
            // DriveAdded with two items or DriveMissing with three.
            throw new ArgumentOutOfRangeException(nameof(Type), Type, null);
        }

        /// <summary>
        /// Returning null is the usual answer for IXmlSerializable, whose schema is not used by
        /// XmlSerializer.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the children of a StorageEvent element into this instance; if the reader is not on
        /// such an element, nothing is read and the current values stay. Enum values outside the
        /// defined set and an empty time raise exceptions instead of being stored.
        /// </summary>
        [SuppressMessage("Major Bug", "S2589:Boolean expressions should not be gratuitous", Justification = "Simplified delegate generates slow code in performance profiler.")]
        public void ReadXml([DisallowNull] XmlReader reader)
        {
            _ = reader.MoveToContent();

            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != nameof(StorageEvent))
            {
                return;
            }

            // Each ReadElementContentAsString leaves the reader on the following node, so the
            // checks below are ordered like WriteXml's output: one pass can consume Severity,
            // Type, TimeOccurred, Id and Data in turn. Elements in another order would be passed
            // over by this loop's next Read.
            while (reader.Read())
            {
                // The closing StorageEvent tag ends the read, and the reader is moved past it, as
                // the serializer of an enclosing object expects.
                if (reader.LocalName == nameof(StorageEvent) && reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                    return;
                }

                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // The value is the enum's integer, as WriteXml writes it; text that is not an
                // integer, or a number with no matching member, throws.
                if (reader.LocalName == nameof(Severity))
                {
                    if (int.TryParse(reader.ReadElementContentAsString(), out int severity) && Enum.IsDefined(typeof(EventSeverity), severity))
                    {
                        Severity = (EventSeverity) severity;
                    }
                    else
                    {
                        throw new ArgumentException(@"Value out of range.", nameof(Severity));
                    }
                }

                if (reader.LocalName == nameof(Type))
                {
                    if (int.TryParse(reader.ReadElementContentAsString(), out int type) && Enum.IsDefined(typeof(EventType), type))
                    {
                        Type = (EventType) type;
                    }
                    else
                    {
                        throw new ArgumentException(@"Value out of range.", nameof(Type));
                    }
                }

                if (reader.LocalName == nameof(TimeOccurred))
                {
                    string timeOccurred = reader.ReadElementContentAsString();

                    if (string.IsNullOrEmpty(timeOccurred))
                    {
                        throw new ArgumentNullException(nameof(TimeOccurred));
                    }

                    TimeOccurred = XmlConvert.ToDateTime(timeOccurred, XmlDateTimeSerializationMode.Local);
                }

                if (reader.LocalName == nameof(Id))
                {
                    Id = reader.ReadElementContentAsString() ?? throw new ArgumentNullException(nameof(Id));
                }

                // Unknown elements are skipped here; only Data goes on to the item loop.
                if (reader.LocalName != nameof(Data))
                {
                    continue;
                }

                // Positions the reader on the Data element so IsEmptyElement can be checked.
                _ = reader.MoveToContent();

                // An empty Data element has no closing tag to stop the loop below.
                if (reader.IsEmptyElement)
                {
                    continue;
                }

                // Walks the item elements until the reader reaches a node named Data, that is the
                // closing Data tag; the outer loop then reads past it.
                while (reader.Read())
                {
                    if (reader.LocalName == nameof(Data))
                    {
                        break;
                    }

                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    // Moves from the item's start tag onto its text node, whose value is the item.
                    _ = reader.Read();
                    Data.Add(reader.Value);
                }
            }
        }

        /// <summary>
        /// Writes only the child elements; the serializer writes the enclosing element itself,
        /// which ReadXml expects to be named StorageEvent. Enums are written as integers and each
        /// Data item as a Value element.
        /// </summary>
        public void WriteXml([DisallowNull] XmlWriter writer)
        {
            writer.WriteElementString(nameof(Severity), Convert.ToString((int) Severity));
            writer.WriteElementString(nameof(Type), Convert.ToString((int) Type));
            // The local mode converts the time to local time and writes it with its offset,
            // matching the mode ReadXml parses with.
            writer.WriteElementString(nameof(TimeOccurred), XmlConvert.ToString(TimeOccurred, XmlDateTimeSerializationMode.Local));
            writer.WriteElementString(nameof(Id), Id);
            writer.WriteStartElement(nameof(Data));

            foreach (string value in Data)
            {
                writer.WriteElementString(@"Value", value);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Data becomes [drive type, host, port], with the type written as its decimal value ("D")
        /// so GetMessage can turn it back into a byte.
        /// </summary>
        private static StorageEvent CreateDriveLocationEvent(EventSeverity severity, EventType eventType, Drive drive)
        {
            return new StorageEvent(severity, eventType, drive.Id,
                                    drive.Type.ToString("D"),
                                    drive.ScsiAddress.Host.ToString(),
                                    DriveConverters.GetDrivePortNumber(drive).ToString());
        }

        /// <summary>
        /// Data becomes [drive type, usage], both as decimal enum values, the two-item layout
        /// GetMessage handles for missing and removed drives.
        /// </summary>
        private static StorageEvent CreateDriveUsageEvent(EventSeverity severity, EventType eventType, Drive drive)
        {
            return new StorageEvent(severity, eventType, drive.Id,
                                    drive.Type.ToString("D"),
                                    drive.Usage.ToString("D"));
        }

        /// <summary>
        /// The related id is the volume's, and its name is the only Data item.
        /// </summary>
        private static StorageEvent CreateVolumeEvent(EventSeverity severity, EventType eventType, Volume volume)
        {
            return new StorageEvent(severity, eventType, volume.Id, volume.Name);
        }

        /// <summary>
        /// Fills the location format with four arguments in order: a label, the controller number,
        /// a second label and the port, so the resource string uses placeholders {0} to {3}.
        /// </summary>
        [SuppressMessage("Blocker Vulnerability", "S2368:Public methods should not have multidimensional array parameters", Justification = "Need to use params inorder to use embedded resource string composite formatting.")]
        private static string GetDriveLocation(byte controllerNumber, byte port, CultureInfo cultureInfo)
        {
            return string.Format(cultureInfo, CultureSupport.ResourceManagerUI.GetString("U_8_0_178", cultureInfo),
                                 [
                                     CultureSupport.ResourceManagerUI.GetString("I_3_0_1", cultureInfo), controllerNumber,
                                     CultureSupport.ResourceManagerUI.GetString("I_3_0_2", cultureInfo), port,
                                 ]);
        }

        /// <summary>
        /// Values not defined in the drive type enum, and defined values other than the two
        /// matched, both map to the same resource string as the fallback.
        /// </summary>
        private static string GetDriveType(byte driveTypeValue, CultureInfo cultureInfo)
        {
            if (!Enum.IsDefined(typeof(ssi_drive_type), driveTypeValue))
            {
                return CultureSupport.ResourceManagerUI.GetString("I_3_0_6", cultureInfo);
            }

            var driveType = (ssi_drive_type) driveTypeValue;

            return driveType switch
            {
                ssi_drive_type.ssi_drive_type_scsi => CultureSupport.ResourceManagerUI.GetString("I_3_0_8", cultureInfo),
                ssi_drive_type.ssi_drive_type_sata => CultureSupport.ResourceManagerUI.GetString("I_5_0_0", cultureInfo),
                _ => CultureSupport.ResourceManagerUI.GetString("I_3_0_6", cultureInfo),
            };
        }

        /// <summary>
        /// Three usage values get their own strings; undefined or unmatched values fall back to the
        /// same string GetDriveType uses.
        /// </summary>
        private static string GetDriveUsage(byte driveUsageValue, CultureInfo cultureInfo)
        {
            if (!Enum.IsDefined(typeof(ssi_drive_usage), driveUsageValue))
            {
                return CultureSupport.ResourceManagerUI.GetString("I_3_0_6", cultureInfo);
            }

            var driveUsage = (ssi_drive_usage) driveUsageValue;

            return driveUsage switch
            {
                ssi_drive_usage.ssi_drive_usage_journaling => CultureSupport.ResourceManagerUI.GetString("I_3_0_10", cultureInfo),
                ssi_drive_usage.ssi_drive_usage_journaling_platform => CultureSupport.ResourceManagerUI.GetString("I_3_0_12", cultureInfo),
                ssi_drive_usage.ssi_drive_usage_normal => CultureSupport.ResourceManagerUI.GetString("I_3_0_11", cultureInfo),
                _ => CultureSupport.ResourceManagerUI.GetString("I_3_0_6", cultureInfo),
            };
        }
    }
}
