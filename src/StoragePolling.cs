/*
 * Keeps a storage management object under periodic polling and turns changes in its four keyed
 * collections (controllers, arrays, volumes, drives) into typed added and removed events. A
 * PollingManager calls PollStorageAsync at a fixed rate. Each poll holds the management IO
 * semaphore, runs the four update targets in parallel and, only if all succeed, calls the
 * management synchronization step. The public Drive and Volume handler methods convert object
 * changes into StorageEvent values raised through NewStorageEvent, but this class never subscribes
 * them itself, so callers must wire them to the added, removed and property-changed events.
 * Dispose detaches the collection handlers and disposes the polling manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using SSI_Managed;
using Array = SSI_Managed.Array;
using Guid = SSI_Managed.Guid;

namespace IAStorCommon;

public class StoragePolling : IDisposable
{
    /// <summary>
    /// The same object is used by the collection subscriptions and by every poll; its IO semaphore
    /// keeps each poll from overlapping any other code that takes that semaphore.
    /// </summary>
    private readonly StorageManagementBase management;
    public PollingManager PollingManager { get; }
    /// <summary>
    /// Used only when the constructor receives a zero TimeSpan.
    /// </summary>
    private readonly TimeSpan defaultPollingRate = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Each target returns whether its update succeeded, and synchronization runs only when every
    /// target returns true; the update methods below always return true, so in practice only an
    /// exception stops synchronization.
    /// </summary>
    private readonly List<Func<bool>> pollingTargets;

    /// <summary>
    ///     Create a new polling object
    /// </summary>
    /// <param name="management">Management object that is to be polled.</param>
    /// <param name="pollingRate">Timespan between polling intervals. If unset the default of 1000 ms will be used.</param>
    public StoragePolling(ref StorageManagementBase management, TimeSpan pollingRate = new())
    {
        this.management = management;
        // These four subscriptions must stay matched with the unsubscriptions in Dispose;
        // otherwise the management collections keep referencing this object and keep calling its
        // handlers.
        this.management.Drives.CollectionChanged += DrivesOnCollectionChanged;
        this.management.Volumes.CollectionChanged += VolumesOnCollectionChanged;
        this.management.Arrays.CollectionChanged += ArraysOnCollectionChanged;
        this.management.Controllers.CollectionChanged += ControllersOnCollectionChanged;
        pollingTargets =
        [
            UpdateControllers,
            UpdateArrays,
            UpdateVolumes,
            UpdateDrives
        ];
        // The default argument new() is a zero TimeSpan, so any zero value counts as unset;
        // passing TimeSpan.Zero explicitly also gives a 1 s interval.
        if (pollingRate == new TimeSpan()) pollingRate = defaultPollingRate;
        // PollStorageAsync is handed over as the callback, so each tick of the manager runs one
        // full poll.
        PollingManager = new PollingManager(PollStorageAsync, pollingRate);
    }

    /// <summary>
    /// Carries events built by the public handler methods; a status or state change that matches no
    /// known case still raises StorageEvent.Empty rather than nothing.
    /// </summary>
    public event Action<StorageEvent> NewStorageEvent;

    /// <summary>
    /// The added and removed events are raised synchronously from the collection handlers, on
    /// whichever thread changed the collection.
    /// </summary>
    public event Action<Controller> ControllerAddedEvent;

    public event Action<Controller> ControllerRemovedEvent;

    public event Action<Drive> DriveAddedEvent;

    public event Action<Drive> DriveRemovedEvent;

    public event Action<Array> ArrayAddedEvent;

    public event Action<Array> ArrayRemovedEvent;

    public event Action<Volume> VolumeAddedEvent;

    public event Action<Volume> VolumeRemovedEvent;

    /// <summary>
    /// Undoes the constructor's subscriptions and stops polling through PollingManager; the
    /// management object itself is not disposed here.
    /// </summary>
    public void Dispose()
    {
        management.Drives.CollectionChanged -= DrivesOnCollectionChanged;
        management.Volumes.CollectionChanged -= VolumesOnCollectionChanged;
        management.Arrays.CollectionChanged -= ArraysOnCollectionChanged;
        management.Controllers.CollectionChanged -= ControllersOnCollectionChanged;
        PollingManager.Dispose();
    }

    /// <summary>
    ///     Event handler for <see cref="Controller" /> collection changing events.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e"><see cref="NotifyCollectionChangedEventArgs" />.</param>
    private void ControllersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Controller items arrive as KeyValuePair<ushort, Controller> and only the Value is
        // forwarded. A Replace is reported as a removal of each old item followed by an addition
        // of each new item. Move and Reset raise nothing, so a collection reset produces no
        // removed events.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            ControllerAddedEvent?.Invoke(((KeyValuePair<ushort, Controller>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            ControllerRemovedEvent?.Invoke(((KeyValuePair<ushort, Controller>)oldItem).Value);

                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            ControllerAddedEvent?.Invoke(((KeyValuePair<ushort, Controller>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            ControllerRemovedEvent?.Invoke(((KeyValuePair<ushort, Controller>)oldItem).Value);
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
        }
    }

    /// <summary>
    ///     Event handler for <see cref="Drive" /> collection changing events.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e"><see cref="NotifyCollectionChangedEventArgs" />.</param>
    private void DrivesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Same pattern as the controller handler, with drives keyed by Guid; Replace is split into
        // removed then added events.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            DriveAddedEvent?.Invoke(((KeyValuePair<Guid, Drive>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            DriveRemovedEvent?.Invoke(((KeyValuePair<Guid, Drive>)oldItem).Value);
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            DriveAddedEvent?.Invoke(((KeyValuePair<Guid, Drive>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            DriveRemovedEvent?.Invoke(((KeyValuePair<Guid, Drive>)oldItem).Value);
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
        }
    }

    /// <summary>
    /// Matches the DriveAddedEvent signature so it can be subscribed to it; placeholder drives
    /// produce no storage event.
    /// </summary>
    public void DriveAddedEventHandler(Drive drive)
    {
        if (!drive.IsPlaceholder)
        {
            OnNewStorageEvent(StorageEvent.CreateNewDriveAddedEvent(drive));
        }
    }

    /// <summary>
    /// Only changes to Status are handled; any other sender type makes the cast throw. A failed
    /// drive whose usage is journal gets the journaling-specific failure event.
    /// </summary>
    public void DrivePropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is null) return;
        var drive = (Drive)sender;
        if (e.PropertyName != nameof(Drive.Status)) return;

        switch (drive.Status)
        {
            case ssi_drive_status.eDriveStatusFailed:
                OnNewStorageEvent(drive.Usage == ssi_drive_usage.eDriveUsageJournal
                    ? StorageEvent.CreateJournalingDriveFailedEvent(drive)
                    : StorageEvent.CreateDriveFailedEvent(drive));
                break;
            case ssi_drive_status.eDriveStatusSmart:
                OnNewStorageEvent(StorageEvent.CreateDriveSmartEvent(drive));
                break;
            case ssi_drive_status.eDriveStatusMissing:
                OnNewStorageEvent(StorageEvent.CreateDriveMissingEvent(drive));
                break;
            // Every other status, such as a drive returning to a normal status, raises
            // StorageEvent.Empty.
            default:
                OnNewStorageEvent(StorageEvent.Empty);
                break;
        }
    }

    /// <summary>
    /// Placeholder drives are filtered out here too, so removing a placeholder raises nothing.
    /// </summary>
    public void DriveRemovedEventHandler(Drive drive)
    {
        if (!drive.IsPlaceholder)
        {
            OnNewStorageEvent(StorageEvent.CreateRemovedDriveEvent(drive));
        }
    }

    public void VolumeAddedEventHandler(Volume volume)
    {
        OnNewStorageEvent(StorageEvent.CreateVolumeCreatedEvent(volume));
    }

    /// <summary>
    /// Only State changes are handled, and the order of checks decides the result. Failed and
    /// degraded are tested first, so a volume going from Initializing to Degraded reports degraded,
    /// not initialization complete. A "started" check on the current state wins over a "complete"
    /// check on PreviousState: Rebuilding to Initializing reports initialization started, not
    /// rebuild complete.
    /// </summary>
    public void VolumePropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is null) return;
        var volume = (Volume)sender;
        if (e.PropertyName != nameof(Volume.State)) return;

        if (volume.State == ssi_volume_state.eVolumeStateFailed)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeFailedEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateDegraded)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeDegradedEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateInitializing)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeInitializationStartedEvent(volume));
        }
        else if (volume.PreviousState == ssi_volume_state.eVolumeStateInitializing)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeInitializationCompleteEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateRebuilding)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeRebuildStartedEvent(volume));
        }
        else if (volume.PreviousState == ssi_volume_state.eVolumeStateRebuilding)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeRebuildCompleteEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateVerifying)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeVerifyStartedEvent(volume));
        }
        else if (volume.PreviousState == ssi_volume_state.eVolumeStateVerifying)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeVerifyCompletedEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateVerifyingAndFixing)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeVerifyAndRepairStartedEvent(volume));
        }
        else if (volume.PreviousState == ssi_volume_state.eVolumeStateVerifyingAndFixing)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeVerifyAndRepairCompletedEvent(volume));
        }
        else if (volume.State == ssi_volume_state.eVolumeStateMigrating)
        {
            OnNewStorageEvent(StorageEvent.CreateVolumeMigrationStartedEvent(volume));
        }
        else
        {
            // Reached only when the current state started nothing listed above. Migrating to any
            // such state reports migration complete; any other transition raises
            // StorageEvent.Empty.
            if (volume.PreviousState == ssi_volume_state.eVolumeStateMigrating)
            {
                OnNewStorageEvent(StorageEvent.CreateVolumeMigrationCompleteEvent(volume));
            }
            else
            {
                OnNewStorageEvent(StorageEvent.Empty);
            }
        }
    }

    /// <summary>
    /// Unlike the drive handler, there is no placeholder filter, so every removed volume raises a
    /// deleted event.
    /// </summary>
    public void VolumeRemovedEventHandler(Volume volume)
    {
        OnNewStorageEvent(StorageEvent.CreateVolumeDeletedEvent(volume));
    }

    /// <summary>
    ///     Event handler for <see cref="Array" /> collection changing events.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e"><see cref="NotifyCollectionChangedEventArgs" />.</param>
    private void ArraysOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Same pattern as the controller handler, for arrays keyed by Guid.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            ArrayAddedEvent?.Invoke(((KeyValuePair<Guid, Array>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            ArrayRemovedEvent?.Invoke(((KeyValuePair<Guid, Array>)oldItem).Value);
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            ArrayAddedEvent?.Invoke(((KeyValuePair<Guid, Array>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            ArrayRemovedEvent?.Invoke(((KeyValuePair<Guid, Array>)oldItem).Value);
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
        }
    }

    /// <summary>
    ///     Event handler for <see cref="Volume" /> collection changing events.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e"><see cref="NotifyCollectionChangedEventArgs" />.</param>
    private void VolumesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Same pattern as the controller handler, for volumes keyed by Guid.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            VolumeAddedEvent?.Invoke(((KeyValuePair<Guid, Volume>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Replace:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            VolumeRemovedEvent?.Invoke(((KeyValuePair<Guid, Volume>)oldItem).Value);
                if (e.NewItems is not null)
                    foreach (var newItem in e.NewItems)
                        if (newItem is not null)
                            VolumeAddedEvent?.Invoke(((KeyValuePair<Guid, Volume>)newItem).Value);
                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems is not null)
                    foreach (var oldItem in e.OldItems)
                        if (oldItem is not null)
                            VolumeRemovedEvent?.Invoke(((KeyValuePair<Guid, Volume>)oldItem).Value);
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
        }
    }

    private void OnNewStorageEvent(StorageEvent newStorageEvent)
    {
        // With no subscribers the event is null and the call does nothing.
        NewStorageEvent?.Invoke(newStorageEvent);
    }

    /// <summary>
    ///     Polling target that refreshes the storage data and processes events.
    /// </summary>
    /// <param name="cancellationToken">Token used to abort polling.</param>
    private async Task PollStorageAsync(CancellationToken cancellationToken)
    {
        // The wait sits outside the try, so a cancelled wait throws before the finally block and
        // no permit that was never taken gets released.
        await management.GetIoSemaphore().WaitAsync(cancellationToken);
        management.ClearUpdatesData();
        try
        {
            //check if cancellation was signaled 
            cancellationToken.ThrowIfCancellationRequested();

            var pollingTasks = new List<Task<bool>>(pollingTargets.Count);
            // The four targets run concurrently on the thread pool, so their order in the list
            // imposes no execution order. The token only prevents tasks that have not yet started;
            // running update calls never see it.
            pollingTasks.AddRange(pollingTargets.Select(target => Task.Run(target, cancellationToken)));

            // WhenAll waits for every target; if any throws, awaiting it rethrows one of the
            // exceptions into the catch below. After ConfigureAwait(false) the rest of the poll,
            // including synchronization and any collection events it causes, may run on a
            // thread-pool thread.
            var results = await Task.WhenAll(pollingTasks).ConfigureAwait(false);

            // One failed target skips synchronization for this tick; the next tick tries again.
            if (results.All(success => success))
            {
                SynchronizeStorageData();
                cancellationToken.ThrowIfCancellationRequested(); //check if cancellation was signaled    
            }
        }
        catch (Exception e)
        {
            // NativeException and SEHException end this poll quietly; OperationCanceledException
            // and every other exception propagate to the PollingManager. In both cases the finally
            // block releases the semaphore.
            if (e is NativeException or SEHException) return; //aborted is represented by an OperationCanceledException
            throw;
        }
        finally
        {
            management.GetIoSemaphore().Release();
        }
    }

    /// <summary>
    ///     Refreshes information about the storage system(s) and signals events.
    /// </summary>
    private void SynchronizeStorageData()
    {
        // Delegates to the management object, which refreshes its storage data.
        management.SynchronizeStorageData();
    }

    /// <summary>
    /// Like the other update targets, it returns true after the update call returns, so it reports
    /// failure only by throwing.
    /// </summary>
    private bool UpdateArrays()
    {
        management.UpdateAllArrays();
        return true;
    }

    private bool UpdateControllers()
    {
        management.UpdateAllControllers();
        return true;
    }

    private bool UpdateDrives()
    {
        management.UpdateAllDrives();
        return true;
    }

    private bool UpdateVolumes()
    {
        management.UpdateAllVolumes();
        return true;
    }
}
