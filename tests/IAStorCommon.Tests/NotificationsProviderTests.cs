/*
 * Tests of the XML notification store: events saved one at a time come back in order, can be
 * removed singly or all at once, are capped at the newest thousand, and a file without
 * notifications reads as empty. Every test works on the same file path and deletes that file
 * first, so the tests in this class must not run in parallel.
 */
using Xunit;

namespace IAStorCommon.Tests;

/// <summary>
/// All facts share one notifications file, so a parallel run would let one test's events show up in
/// another's read-back.
/// </summary>
[CollectionDefinition(nameof(NotificationsProviderTests), DisableParallelization = true)]
[Collection(nameof(NotificationsProviderTests))]
public class NotificationsProviderTests
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so this deletion runs before every test and each
    /// one starts without a notifications file.
    /// </summary>
    public NotificationsProviderTests() => File.Delete(NotificationsProvider.GetFilePath());

    [Fact]
    public void EventsAreSavedReadBackAndRemoved()
    {
        var storage = new TestStorage();
        StorageEvent first = StorageEvent.CreateDriveFailedEvent(storage.Drive("SA0002"));
        StorageEvent second = StorageEvent.CreateVolumeCreatedEvent(storage.Volume("Data"));

        Assert.True(NotificationsProvider.SerializeStorageEvent(first));
        Assert.True(NotificationsProvider.SerializeStorageEvent(second));
        Assert.Equal(new[] { first, second }, NotificationsProvider.DeserializeStorageEvents());

        NotificationsProvider.RemoveNotificationFromXmlFile(first);
        Assert.Equal(new[] { second }, NotificationsProvider.DeserializeStorageEvents());

        // A null event with the flag set clears every stored notification, as the empty read-back
        // confirms.
        NotificationsProvider.RemoveNotificationFromXmlFile(null, true);
        Assert.Empty(NotificationsProvider.DeserializeStorageEvents());
    }

    [Fact]
    public void CapKeepsTheNewestEvents()
    {
        // The loop runs from 0 through 1000, writing 1001 events, one more than the cap; the
        // oldest ("0") should be dropped and the last kept one should carry "1000".
        for (int i = 0; i <= 1000; i++)
        {
            NotificationsProvider.SerializeStorageEvent(new StorageEvent(EventSeverity.Information, EventType.DriveAdded, default, i.ToString()));
        }

        List<StorageEvent> events = NotificationsProvider.DeserializeStorageEvents();
        Assert.Equal(1000, events.Count);
        Assert.Equal("1000", events[^1].Data[0]);
    }

    [Fact]
    public void FileWithoutNotificationsReadsAsEmptyAndIsRecreatedOnSave()
    {
        // The file is well-formed XML with no notifications in it, so reading must return an empty
        // list and saving must add the missing part.
        File.WriteAllText(NotificationsProvider.GetFilePath(), "<Settings />");
        Assert.Empty(NotificationsProvider.DeserializeStorageEvents());

        var storageEvent = new StorageEvent(EventSeverity.Warning, EventType.VolumeDegraded, default, "Data");
        Assert.True(NotificationsProvider.SerializeStorageEvent(storageEvent));
        Assert.Equal(new[] { storageEvent }, NotificationsProvider.DeserializeStorageEvents());
    }
}
