// Stand-in for the storage driver's managed API (SSI_Managed): the management object. Its device is
// a storage description file (JSON) that lists the controllers, arrays, volumes and drives; a user
// may edit it while the object is in use, and the next Update and Synchronize pick the edit up.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SSI_Managed;

public class StorageManagementBase
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        AllowOutOfOrderMetadataProperties = true,
        Converters = { new JsonStringEnumConverter() },
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    private readonly string storageFilePath;
    private readonly SemaphoreSlim ioSemaphore = new(1, 1);
    private List<Controller> pendingControllers;
    private List<Array> pendingArrays;
    private List<Volume> pendingVolumes;
    private List<Drive> pendingDrives;

    /// <summary>Reads the storage file once: the system as found at start.</summary>
    public StorageManagementBase(string storageFilePath)
    {
        this.storageFilePath = storageFilePath;
        UpdateAllControllers();
        UpdateAllArrays();
        UpdateAllVolumes();
        UpdateAllDrives();
        SynchronizeStorageData();
    }

    public ObservableDictionary<ushort, Controller> Controllers { get; } = new();

    public ObservableDictionary<Guid, Array> Arrays { get; } = new();

    public ObservableDictionary<Guid, Volume> Volumes { get; } = new();

    public ObservableDictionary<Guid, Drive> Drives { get; } = new();

    public Dictionary<Guid, ushort> ControllerGuidToDeviceId { get; } = [];

    public SemaphoreSlim GetIoSemaphore() => ioSemaphore;

    public void ClearUpdatesData() => (pendingControllers, pendingArrays, pendingVolumes, pendingDrives) = (null, null, null, null);

    public void UpdateAllControllers() => pendingControllers = ReadStorageFile().Controllers;

    public void UpdateAllArrays() => pendingArrays = ReadStorageFile().Arrays;

    public void UpdateAllVolumes() => pendingVolumes = ReadStorageFile().Volumes;

    public void UpdateAllDrives() => pendingDrives = ReadStorageFile().Drives;

    /// <summary>
    /// Applies the data read by the Update calls: adds what is new, removes what is gone and updates
    /// the objects that stay in place, so a changed drive Status or volume State raises
    /// PropertyChanged. An object whose kind changed is replaced.
    /// </summary>
    public void SynchronizeStorageData()
    {
        Synchronize(Controllers, pendingControllers, controller => controller.DeviceId);
        ControllerGuidToDeviceId.Clear();
        foreach (Controller controller in Controllers.Values)
        {
            ControllerGuidToDeviceId[controller.Id] = controller.DeviceId;
        }

        Synchronize(Arrays, pendingArrays, array => array.Id);
        Synchronize(Volumes, pendingVolumes, volume => volume.Id);
        Synchronize(Drives, pendingDrives, drive => drive.Id);
    }

    private static void Synchronize<TKey, TValue>(ObservableDictionary<TKey, TValue> current, List<TValue> found, Func<TValue, TKey> keyOf)
    {
        if (found is null)
        {
            return;
        }

        var foundByKey = found.ToDictionary(keyOf);
        foreach (TKey gone in current.Keys.Where(key => !foundByKey.ContainsKey(key)).ToList())
        {
            current.Remove(gone);
        }

        foreach ((TKey key, TValue value) in foundByKey)
        {
            if (current.TryGetValue(key, out TValue existing) && existing.GetType() == value.GetType())
            {
                CopyProperties(value, existing);
            }
            else
            {
                current[key] = value;
            }
        }
    }

    /// <summary>Copies the public settable properties; State and Status go last, so their handlers see the rest updated.</summary>
    private static void CopyProperties(object source, object target)
    {
        foreach (PropertyInfo property in target.GetType().GetProperties()
                     .Where(property => property.SetMethod?.IsPublic == true)
                     .OrderBy(property => property.Name is "State" or "Status"))
        {
            property.SetValue(target, property.GetValue(source));
        }
    }

    private StorageFile ReadStorageFile()
    {
        try
        {
            return JsonSerializer.Deserialize<StorageFile>(File.ReadAllText(storageFilePath), JsonOptions)
                   ?? throw new NativeException($"Storage file {storageFilePath} is empty.");
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            throw new NativeException($"Storage file {storageFilePath} can't be read: {e.Message}", e);
        }
    }

    private sealed class StorageFile
    {
        public List<Controller> Controllers { get; set; } = [];
        public List<Array> Arrays { get; set; } = [];
        public List<Volume> Volumes { get; set; } = [];
        public List<Drive> Drives { get; set; } = [];
    }
}
