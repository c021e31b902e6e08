/*
 * Declares flag enums for task option bits and task state bits. Every member other than None and
 * CompletedMask is a single bit, so members combine with bitwise OR.
 */
using System;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task {
  [Flags]
  [Serializable]
  public enum InternalTaskOptions {
    None,
    ChildReplica = 256,
    ContinuationTask = 512,
    PromiseTask = 1024,
    SelfReplicating = 2048,
    LazyCancellation = 4096,
    QueuedByRuntime = 8192,
    DoNotDispose = 16384
  }

  [System.Flags]
  public enum TaskStateFlags {
    Started = 0x10000,
    DelegateInvoked = 0x20000,
    Disposed = 0x40000,
    ExceptionObservedByParent = 0x80000,
    CancellationAcknowledged = 0x100000,
    Faulted = 0x200000,
    Canceled = 0x400000,
    WaitingOnChildren = 0x800000,
    RanToCompletion = 0x1000000,
    WaitingForActivation = 0x2000000,
    CompletionReserved = 0x4000000,
    WaitCompletionNotification = 0x10000000,
    ExecutionContextIsNull = 0x20000000,
    TaskScheduledWasFired = 0x40000000,
    /// <summary>
    /// Combines Canceled, RanToCompletion and Faulted into 0x1600000. A state ANDed with this mask
    /// is non-zero when any of those three bits is set.
    /// </summary>
    CompletedMask = Canceled | RanToCompletion | Faulted
  }
}
