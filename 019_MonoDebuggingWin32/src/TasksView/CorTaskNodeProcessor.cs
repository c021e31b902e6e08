/*
 * Adapts the generic task node processor to CorDebug types. The session, frame filterer, threads
 * manager, task id manager and async method info provider go to the base class, and deadlock
 * questions are answered by the injected deadlock finder.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Async.Graph.Fillers.Tasks;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.TasksView;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Win32.CallStacks.Async;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.TasksView;

// ReSharper disable once InconsistentlySynchronizedField
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorTaskNodeProcessor : TaskNodeProcessor<ICorValue, ICorDebugModule, ICorThread, ICorFrame>
{
  private readonly CorDeadLockFinder myDeadLockFinder;

  public CorTaskNodeProcessor(
    [NotNull] TaskIdManager<ICorValue> taskIdManager, 
    [NotNull] CorAsyncMethodInfoProvider asyncMethodInfoProvider,
    [NotNull] FramesFilterer framesFilterer, 
    [NotNull] CorThreadsManager threadsManager, 
    [NotNull] CorDeadLockFinder deadLockFinder, 
    [NotNull] CorDebuggerSession session) : base(session, framesFilterer, threadsManager, taskIdManager, asyncMethodInfoProvider)
  {
    myDeadLockFinder = deadLockFinder;
  }

  /// <summary>
  /// A thread counts as deadlocked as soon as the finder reports at least one thing blocking it; an
  /// empty result means not deadlocked.
  /// </summary>
  protected override bool IsDeadLocked(IThread thread)
  {
    return !myDeadLockFinder.GetBlockedBy(thread).IsEmpty();
  }
}
