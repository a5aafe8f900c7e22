// The library's start, as its callers (the app and the service) join it: polls a storage description
// file, stores the storage events in Notifications.xml, prints them and then the system report.
// Usage: dotnet run --project examples/IAStorCommon.Example -- [storage file] [run time in seconds]
using System.Globalization;
using IAStorCommon;
using IAStorCommon.DataConverters;
using SSI_Managed;

// The default path is relative to the working directory, so it resolves only when the program is
// run from the repository root.
string storageFile = args.Length > 0 ? args[0] : "examples/storage.json";
// The invariant culture makes "2.5" parse the same under any locale, and text that isn't a number
// throws before any polling starts.
double runSeconds = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 10;

NotificationsProvider.RemoveNotificationFromXmlFile(null, true);

StorageManagementBase management = new(storageFile);
StoragePolling polling = new(ref management, TimeSpan.FromMilliseconds(500));

polling.NewStorageEvent += storageEvent => NotificationsProvider.SerializeStorageEvent(storageEvent);
// Each drive reported as added goes to the polling handler and also gets its PropertyChanged
// hooked, so status changes of drives that appear during the run are followed too.
polling.DriveAddedEvent += drive =>
{
    polling.DriveAddedEventHandler(drive);
    drive.PropertyChanged += polling.DrivePropertyChangedEventHandler;
};
polling.DriveRemovedEvent += polling.DriveRemovedEventHandler;
polling.VolumeAddedEvent += volume =>
{
    polling.VolumeAddedEventHandler(volume);
    volume.PropertyChanged += polling.VolumePropertyChangedEventHandler;
};
polling.VolumeRemovedEvent += polling.VolumeRemovedEventHandler;

// These loops hook the objects already in the management maps before polling starts; objects added
// later are hooked by the added-event handlers above.
foreach (Drive drive in management.Drives.Values)
{
    drive.PropertyChanged += polling.DrivePropertyChangedEventHandler;
}

foreach (Volume volume in management.Volumes.Values)
{
    volume.PropertyChanged += polling.VolumePropertyChangedEventHandler;
}

// The task is not awaited, so polling runs while the delay below decides how long the program
// waits.
_ = polling.PollingManager.StartAsync();
Console.WriteLine($"Polling {storageFile} for {runSeconds} s; edits to it show up among the notifications.");
await Task.Delay(TimeSpan.FromSeconds(runSeconds));
polling.Dispose();

Console.WriteLine($"Notifications ({NotificationsProvider.GetFilePath()}):");
foreach (StorageEvent storageEvent in NotificationsProvider.DeserializeStorageEvents())
{
    Console.WriteLine($"{storageEvent.TimeOccurred:G} {storageEvent.Severity.NotificationSeverityToString()}: {storageEvent.GetMessage(CultureInfo.CurrentCulture)}");
}

Console.WriteLine();
foreach (var section in await new SystemReportProvider(management).GatherSystemReport(CultureInfo.CurrentCulture, true))
{
    Console.WriteLine(section);
    Console.WriteLine();
}
