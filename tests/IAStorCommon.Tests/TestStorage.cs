using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using SSI_Managed;
using Guid = SSI_Managed.Guid;

namespace IAStorCommon.Tests;

/// <summary>
/// The sample storage file in a folder of the test's own, and the fixed culture of the texts.
/// </summary>
internal sealed class TestStorage
{
    public static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("en-US");

    public TestStorage(Action<JsonNode> edit = null)
    {
        FilePath = Path.Combine(Directory.CreateTempSubdirectory("storage").FullName, "storage.json");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "storage.json"), FilePath);
        if (edit is not null)
        {
            Edit(edit);
        }

        Management = new StorageManagementBase(FilePath);
    }

    public string FilePath { get; }

    public StorageManagementBase Management { get; }

    /// <summary>Notifications.xml goes to a temporary folder, set before any test runs.</summary>
    [ModuleInitializer]
    internal static void UseTemporaryConfigFolder()
        => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("config").FullName);

    public static JsonNode Item(JsonNode storage, string collection, string name)
        => storage[collection].AsArray().First(item => (string)item["Name"] == name || (string)item["SerialNumber"] == name);

    public static Guid IdOf(string suffix) => new(System.Guid.Parse("00000000-0000-0000-0000-" + suffix.PadLeft(12, '0')));

    /// <summary>Waits up to five seconds for a condition that another thread brings about.</summary>
    public static async Task WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(25);
        }
    }

    public void Edit(Action<JsonNode> edit) => File.WriteAllText(FilePath, Edited(edit));

    /// <summary>The storage file's text with the edit made, leaving the file as it is.</summary>
    public string Edited(Action<JsonNode> edit)
    {
        JsonNode storage = JsonNode.Parse(File.ReadAllText(FilePath));
        edit(storage);
        return storage.ToJsonString();
    }

    public Drive Drive(string serialNumber) => Management.Drives.Values.Single(drive => drive.SerialNumber == serialNumber);

    public Volume Volume(string name) => Management.Volumes.Values.Single(volume => volume.Name == name);
}
