/*
 * Tests of polling: PollingManager repeats a handler at a fixed interval until it is stopped or
 * the handler throws, and StoragePolling turns edits of the storage JSON file into storage events.
 * StartPolling attaches the polling handlers to the management's drive-removed event and to every
 * drive's and volume's property changes before it starts the loop. The events then arrive on
 * polling threads, so they are collected in a concurrent queue.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using SSI_Managed;
using Xunit;

namespace IAStorCommon.Tests;

public class PollingTests
{
    [Fact]
    public async Task PollingManagerRunsTheHandlerUntilStopped()
    {
        int runs = 0;
        // Each run of the handler increments the counter atomically, once every 10 ms.
        var manager = new PollingManager(_ => Task.FromResult(Interlocked.Increment(ref runs)), TimeSpan.FromMilliseconds(10));
        Task polling = manager.StartAsync();

        await TestStorage.WaitFor(() => Volatile.Read(ref runs) > 1);
        manager.Stop();
        // The count is read after Stop, so a later increase would show that a run happened after
        // stopping.
        int runsAtStop = Volatile.Read(ref runs);
        // 100 ms spans about ten intervals, enough for a still-running loop to change the count.
        await Task.Delay(100);

        Assert.True(runsAtStop > 1);
        Assert.Equal(runsAtStop, Volatile.Read(ref runs));
        // Stopping cancels the loop, so the started task ends with OperationCanceledException or a
        // type derived from it.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => polling);
        manager.Dispose();
    }

    [Fact]
    public async Task PollingManagerEndedByAHandlerFaultStillDisposes()
    {
        var manager = new PollingManager(_ => throw new InvalidOperationException(), TimeSpan.FromMilliseconds(10));

        // A handler that throws ends the loop and the exception comes out of StartAsync; Dispose
        // must still complete afterwards.
        await Assert.ThrowsAsync<InvalidOperationException>(manager.StartAsync);
        manager.Dispose();
    }

    [Fact]
    public async Task EditsOfTheStorageFileBecomeStorageEvents()
    {
        // The Parity volume starts in the rebuild state, so setting it back to normal later should
        // produce VolumeRebuildComplete.
        var storage = new TestStorage(file => TestStorage.Item(file, "Volumes", "Parity")["State"] = "SSI_VOLUME_STATE_REBUILD");
        (StoragePolling polling, _, ConcurrentQueue<StorageEvent> events) = StartPolling(storage);

        // Polls of an unchanged file must produce no events.
        await Task.Delay(200);
        Assert.Empty(events);

        // One write of the file makes four changes: two drive failures, one drive removal and one
        // rebuild finishing. These should give four distinct event types.
        storage.Edit(file =>
        {
            TestStorage.Item(file, "Drives", "SA0002")["Status"] = "ssi_drive_status_failed";
            TestStorage.Item(file, "Drives", "NV0004")["Status"] = "ssi_drive_status_failed";
            file["Drives"].AsArray().Remove(TestStorage.Item(file, "Drives", "SA0003"));
            TestStorage.Item(file, "Volumes", "Parity")["State"] = "SSI_VOLUME_STATE_NORMAL";
        });
        await TestStorage.WaitFor(() => events.Count >= 4);
        polling.Dispose();

        // Order() sorts by enum value, so arrival order does not matter; the expected array must
        // be written in enum order.
        Assert.Equal(
            new[] { EventType.VolumeRebuildComplete, EventType.DriveFailed, EventType.DriveRemoved, EventType.JournalingDriveFailed },
            events.Select(storageEvent => storageEvent.Type).Order());
    }

    [Fact]
    public async Task PollOfAnUnreadableFileEndsQuietlyAndTheNextPollCatchesUp()
    {
        var storage = new TestStorage();
        // The edited text is built before the file is damaged, because Edited parses whatever the
        // file holds at that moment.
        string edited = storage.Edited(file => file["Drives"].AsArray().Remove(TestStorage.Item(file, "Drives", "SA0003")));
        // The JSON is cut off, so the first polls cannot parse it.
        File.WriteAllText(storage.FilePath, "{ \"Drives\": [");
        (StoragePolling polling, Task pollingTask, ConcurrentQueue<StorageEvent> events) = StartPolling(storage);

        await Task.Delay(200);
        // A failed read must not end the polling task.
        Assert.False(pollingTask.IsCompleted);
        Assert.Empty(events);

        File.WriteAllText(storage.FilePath, edited);
        await TestStorage.WaitFor(() => !events.IsEmpty);
        polling.Dispose();

        // Exactly one event is expected, the removal, which means the unreadable state produced
        // nothing of its own.
        Assert.Equal(EventType.DriveRemoved, Assert.Single(events).Type);
    }

    /// <summary>Joins the polling events as the example does, collecting the storage events.</summary>
    private static (StoragePolling Polling, Task Running, ConcurrentQueue<StorageEvent> Events) StartPolling(TestStorage storage)
    {
        // A local copy is needed because the StoragePolling constructor takes the management by
        // ref.
        StorageManagementBase management = storage.Management;
        var polling = new StoragePolling(ref management, TimeSpan.FromMilliseconds(20));
        var events = new ConcurrentQueue<StorageEvent>();
        polling.NewStorageEvent += storageEvent =>
        {
            // Empty events are left out so that the tests count only real changes.
            if (!storageEvent.IsEmpty)
            {
                events.Enqueue(storageEvent);
            }
        };
        polling.DriveRemovedEvent += polling.DriveRemovedEventHandler;
        foreach (Drive drive in management.Drives.Values)
        {
            drive.PropertyChanged += polling.DrivePropertyChangedEventHandler;
        }

        foreach (Volume volume in management.Volumes.Values)
        {
            volume.PropertyChanged += polling.VolumePropertyChangedEventHandler;
        }

        // The running task is returned so a test can check that it is still alive.
        return (polling, polling.PollingManager.StartAsync(), events);
    }
}
