/*
 * Finds, for each debuggee thread, the threads holding the monitor locks it waits on. Calculate
 * walks every thread from the threads manager, reads its blocking objects through ICorDebugThread4
 * and asks each object which thread owns its monitor. The resulting map from waiting thread id to
 * owner ids sits in a timestamped value that the session creates, and GetBlockedBy reads it.
 */
using System.Collections.Generic;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Win32.Threads {
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDeadLockFinder {
    private readonly CorThreadsManager myCorThreadsManager;

    private readonly TimestampedValue<Dictionary<long, HashSet<long>>>
      myTimestampedValue;

    public CorDeadLockFinder(
      [NotNull] CorDebuggerSession session,
      [NotNull] CorThreadsManager corThreadsManager
    ) {
      myCorThreadsManager = corThreadsManager;
      myTimestampedValue = session.CreateTimestampedValue(Calculate);
    }

    [NotNull]
    public IEnumerable<long> GetBlockedBy([NotNull]IThread thread) {
      return GetBlockedBy(thread.Id);
    }

    [NotNull]
    public IEnumerable<long> GetBlockedBy(long threadId) {
      // A thread with no entry yields an empty sequence rather than null; otherwise the stored set
      // itself is returned.
      if (myTimestampedValue.Value.TryGetValue(threadId, out HashSet<long> threadIds))
        return threadIds;
      return EmptyArray<long>.Instance;
    }

    [NotNull]
    private Dictionary<long, HashSet<long>> Calculate() {
      var dependentThreads = new Dictionary<long, HashSet<long>>();
      foreach (IThread<ICorThread> thread in myCorThreadsManager.Threads) {
        foreach (CorDebugBlockingObject blockingObject in GetBlockingObjects(thread)) {
          long? threadOwningLock = GetThreadOwningLock(blockingObject);
          // Objects without a resolvable owner are skipped, so a thread waiting only on such
          // objects gets no entry. Example: thread 5 waiting on two objects both held by thread 7
          // gives 5 → {7}, because the set drops the duplicate.
          if (threadOwningLock != null) {
            dependentThreads.GetOrCreateValue(thread.Id, () => new()).Add(threadOwningLock.Value);
          }
        }
      }
      return dependentThreads;
    }

    [NotNull]
    private static IEnumerable<CorDebugBlockingObject> GetBlockingObjects(
      [NotNull] IThread<ICorThread> thread
    ) {
      // A thread object that lacks ICorDebugThread4 gives no blocking objects instead of failing.
      return thread.Thread.CorDebugThread.QueryInterfaceOrNull<ICorDebugThread4>()
                 ?.GetBlockingObjects() ??
             EmptyArray<CorDebugBlockingObject>.Instance;
    }

    private static long? GetThreadOwningLock(CorDebugBlockingObject blockingObject) {
      if (blockingObject.pBlockingObject == null) {
        return null;
      }
      ICorDebugHeapValue3 heapValue = blockingObject.pBlockingObject.QueryInterfaceOrNull<ICorDebugHeapValue3>();
      if (heapValue == null) {
        return null;
      }
      (ICorDebugThread ownerThread, _) = heapValue.GetThreadOwningMonitorLock();
      var ownerThreadId = ownerThread?.GetThreadId();

      return ownerThreadId;
    }
  }
}
