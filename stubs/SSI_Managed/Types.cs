// Stand-in for the storage driver's managed API (SSI_Managed): the storage objects that IAStorCommon
// reads, with the members it calls. The storage description file fills them by these names.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SSI_Managed;

/// <summary>An object identifier, written in the storage file as a GUID string.</summary>
[JsonConverter(typeof(GuidJsonConverter))]
public readonly record struct Guid(System.Guid Value)
{
    public override string ToString() => Value.ToString();
}

internal sealed class GuidJsonConverter : JsonConverter<Guid>
{
    public override Guid Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => new(reader.GetGuid());

    public override void Write(Utf8JsonWriter writer, Guid value, JsonSerializerOptions options) => writer.WriteStringValue(value.Value);
}

public readonly record struct ScsiAddress(byte Host, byte Bus, byte Target) : IComparable<ScsiAddress>
{
    public int CompareTo(ScsiAddress other) => (Host, Bus, Target).CompareTo((other.Host, other.Bus, other.Target));
}

public class NativeException(string message, Exception innerException = null) : Exception(message, innerException);

[JsonDerivedType(typeof(Controller), nameof(Controller))]
[JsonDerivedType(typeof(VmdController), nameof(VmdController))]
public class Controller
{
    public Guid Id { get; set; }
    public ushort DeviceId { get; set; }
    public ushort VendorId { get; set; }
    public byte HardwareRevision { get; set; }
    public ssi_controller_type Type { get; set; }
    public string Name { get; set; }
    public bool RohiEnabled { get; set; }
    public int MaxDrivesPerController { get; set; }
    public Version OsDriverVersion { get; set; }
    public Version PreosDriverVersion { get; set; }
}

public class VmdController : Controller
{
    public ssi_sku_mode SkuMode { get; set; }
    public bool NonProduction { get; set; }
}

public class Array
{
    public Guid Id { get; set; }
    public Guid ControllerId { get; set; }
    public string Name { get; set; }
    public ulong TotalSize { get; set; }
    public ulong FreeSize { get; set; }
    public bool WriteCacheEnabled { get; set; }
}

/// <summary>Raises PropertyChanged for the one property that the storage events follow.</summary>
public abstract class StorageObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

public class Volume : StorageObject
{
    private ssi_volume_state state;

    public Guid Id { get; set; }
    public Guid ArrayId { get; set; }
    public Guid ControllerId { get; set; }
    public string Name { get; set; }
    public ulong Size { get; set; }

    /// <summary>A new state keeps the old one in <see cref="PreviousState"/> before PropertyChanged.</summary>
    public ssi_volume_state State
    {
        get => state;
        set
        {
            if (value != state)
            {
                PreviousState = state;
            }

            Set(ref state, value);
        }
    }

    [JsonIgnore]
    public ssi_volume_state PreviousState { get; private set; }

    /// <summary>Progress of the running operation, 0 to 65535.</summary>
    public ushort MigrationProgress { get; set; }
    public ssi_raid_level RaidLevel { get; set; }
    public ssi_strip_size StripSize { get; set; }
    public ssi_volume_cache_policy CachePolicy { get; set; }
    public ssi_rwh_policy RwhPolicy { get; set; }
    public bool Initialized { get; set; }
    public bool SystemVolume { get; set; }
    public uint VerifyErrors { get; set; }
    public uint VerifyBadBlocks { get; set; }
    public uint LogicalBlockSize { get; set; }
}

[JsonDerivedType(typeof(Drive), nameof(Drive))]
[JsonDerivedType(typeof(SataDrive), nameof(SataDrive))]
[JsonDerivedType(typeof(VmdDrive), nameof(VmdDrive))]
public class Drive : StorageObject
{
    private ssi_drive_status status;

    public Guid Id { get; set; }
    public Guid ArrayId { get; set; }
    public Guid ControllerId { get; set; }
    public ssi_drive_type Type { get; set; }

    public ssi_drive_status Status
    {
        get => status;
        set => Set(ref status, value);
    }

    public ssi_drive_usage Usage { get; set; }
    public ScsiAddress ScsiAddress { get; set; }
    public bool IsPlaceholder { get; set; }
    public string SerialNumber { get; set; }
    public string ModelNumber { get; set; }
    public string FirmwareRevision { get; set; }
    public ulong TotalSize { get; set; }
    public uint PhysicalBlockSize { get; set; }
    public uint LogicalBlockSize { get; set; }
    public bool SystemDrive { get; set; }
    public bool WriteCacheEnabled { get; set; }
    public ssi_encryption_ability EncryptionAbility { get; set; }
    public ssi_encryption_status EncryptionStatus { get; set; }
}

public class SataDrive : Drive
{
    public bool NcqSupport { get; set; }
    public bool IsSsd { get; set; }
    public ssi_ata_negotiated_link_rate NegotiatedLinkRate { get; set; }
}

public class VmdDrive : Drive
{
    public bool PchAttached { get; set; }
    public byte SocketNumber { get; set; }
    public byte VmdControllerNumber { get; set; }
    public byte RootPortOffset { get; set; }
    public byte PhysicalSlotNumber { get; set; }
    public ssi_pci_link_rate NegotiatedLinkRate { get; set; }
    public byte NegotiatedLinkWidth { get; set; }
}
