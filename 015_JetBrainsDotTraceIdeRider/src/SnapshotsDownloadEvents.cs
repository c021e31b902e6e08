/*
 * Turns operation events from every connected profiler host into per-snapshot start, state-change
 * and finish events, plus a queue-ended event once no tracked host remains. The constructor
 * subscribes to the host's connections for the given lifetime, and advises each connection's
 * Operation signal for that connection's own lifetime. Every event is handled under one lock, so
 * changes to the tracked set and the events they raise happen one at a time. Start tracks the host
 * only for a nonzero process id; Finish untracks it and raises QueueEnded when the set becomes
 * empty.
 */
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.DotTrace.Sessions;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;

namespace JetBrains.DotTrace.Ide.Rider
{
  public class SnapshotsDownloadEvents
  {
    /// <summary>
    /// Connections are handled free-threaded, so operation events can arrive on several threads;
    /// this lock serializes all access to mySelectedProgressors and the order of raised events.
    /// </summary>
    private readonly object myLock = new object();

    public SnapshotsDownloadEvents(Lifetime lifetime, [NotNull] IHostProfileSubscription host)
    {
      if (host == null) {
        throw new System.ArgumentNullException("host");
      }
      // Each connection gets its own lifetime1, so the Operation subscription below lasts only as
      // long as that connection.
      host.Connections.ForEachItemFreeThreaded(lifetime, delegate(Lifetime lifetime1, ICoreHostProfile bridge)
      {
        bridge.Operation.Advise(lifetime1, delegate(CoreOperationEventArgs args)
        {
          lock (this.myLock) {
            switch (args.Action) {
              case StartProgressFinish.Start:
                this.AddProgressor(bridge.ProfileeProcessInfo.ProcessId, bridge);
                break;
              case StartProgressFinish.Update:
                this.UpdateProgressor(bridge, args.Status);
                break;
              case StartProgressFinish.Finish:
                this.RemoveProgressor(bridge);
                break;
              default:
                // An unrecognized action throws inside the lock and the Operation callback.
                throw new System.ArgumentOutOfRangeException();
            }
          }
        });
      });
    }
    
    /// <summary>
    /// Unlike the other events, this one has no empty default handler, which is why
    /// RemoveProgressor checks it for null before calling it.
    /// </summary>
    public event CoreChangedDelegate QueueEnded;
    
    /// <summary>
    /// The empty default handler lets AddProgressor invoke this event without a null check.
    /// </summary>
    public event SnapshotDownloadStartedDelegate SnapshotStarted = delegate(ICoreHostProfile _)
    {
    };

    public event SnapshotDownloadFinishedDelegate SnapshotFinished = delegate(ICoreHostProfile _)
    {
    };

    public event SnapshotStateChangedDelegate SnapshotStateChanged = delegate(ICoreHostProfile _, IProgressStatus _)
    {
    };

    private void AddProgressor(int processId, ICoreHostProfile core)
    {
      // A host with process id 0 is never tracked, but SnapshotStarted is still raised for it.
      if (processId != 0) {
        this.mySelectedProgressors.Add(core);
      }
           this.SnapshotStarted(core);
    }
    
    private void RemoveProgressor(ICoreHostProfile core)
    {
      this.mySelectedProgressors.Remove(core);
           this.SnapshotFinished(core);
      // This checks whether the set is empty, not whether a host was removed. A single host with
      // process id 0 that starts and finishes is never added, the Remove does nothing, the count
      // is 0, and QueueEnded still fires.
      if (this.mySelectedProgressors.Count == 0) {
        var queueEnded = this.QueueEnded;
        if (queueEnded != null) {
          queueEnded();
        }
      }
    }

    private void UpdateProgressor(ICoreHostProfile id, [NotNull] IProgressStatus status)
    {
      var snapshotStateChanged = this.SnapshotStateChanged;
      if (snapshotStateChanged != null) {
        snapshotStateChanged(id, status);
      }
    }
    
    public delegate void CoreChangedDelegate();

    public delegate void SnapshotDownloadStartedDelegate([NotNull] ICoreHostProfile core);

    public delegate void SnapshotDownloadFinishedDelegate([NotNull] ICoreHostProfile core);

    public delegate void SnapshotStateChangedDelegate([NotNull] ICoreHostProfile core, [NotNull] IProgressStatus status);
    
    /// <summary>
    /// Because this is a HashSet, a repeated Start for the same host is stored once, and removing a
    /// host that is not in the set does nothing.
    /// </summary>
    private readonly System.Collections.Generic.ICollection<ICoreHostProfile> mySelectedProgressors = new System.Collections.Generic.HashSet<ICoreHostProfile>();
  }
}
