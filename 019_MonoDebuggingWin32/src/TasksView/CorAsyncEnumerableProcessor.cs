/*
 * Finds live async iterator state machines for the tasks view, yielding them as
 * AsyncIteratorStateMachineDecorator values. When the .NET Core 5-or-later check gives anything
 * other than the default TriState, it scans the debuggee heap for every IAsyncStateMachine
 * instance and ignores the supplied tasks. Otherwise it walks the given tasks and unwraps their
 * state machine boxes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Async.Graph.Fillers.Tasks;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Debugee;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.MetadataLite;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

// ReSharper disable InconsistentlySynchronizedField

namespace Mono.Debugging.Win32.TasksView;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorAsyncEnumerableProcessor : AsyncEnumerableProcessor<ICorValue, ICorThread>
{
  private readonly IDebuggerSessionInternal myDebuggerSession;
  private readonly IHeapView myHeapView;
  
  public CorAsyncEnumerableProcessor([NotNull] IDebuggerSessionInternal debuggerSession, [NotNull] IHeapView heapView)
  {
    myDebuggerSession = debuggerSession;
    myHeapView = heapView;
  }

  protected override IEnumerable<AsyncIteratorStateMachineDecorator<ICorValue>> GetStateMachines(
    IEnumerable<TaskDecorator<ICorValue>> tasks, IValueFetchOptions options,
    CancellationToken cancellationToken)
  {
    // The comparison is against default(TriState), not a named member, so every value that is not
    // the default takes the heap route.
    if (myDebuggerSession.DebugeeRuntime.IsDotNetCoreAtLeast(5) != default(TriState))
      return GetStateMachinesFromHeap(options, cancellationToken);

    return GetStateMachinesFromTasks(tasks);
  }

  private static IEnumerable<AsyncIteratorStateMachineDecorator<ICorValue>> GetStateMachinesFromTasks([NotNull] IEnumerable<TaskDecorator<ICorValue>> tasks)
  {
    foreach (var task in tasks)
    {
      // Only unfinished state machine boxes are examined; plain tasks and completed boxes are
      // skipped.
      if (task is not AsyncStateMachineBoxDecorator<ICorValue> stateMachineBox || stateMachineBox.IsCompleted())
        continue;
      
      var stateMachine = stateMachineBox.GetStateMachine();
      if (stateMachine == null)
        continue;

      // A box may wrap an ordinary async method's state machine, so only iterator state machines
      // are yielded.
      if (stateMachine is AsyncIteratorStateMachineDecorator<ICorValue> asyncIterator)
        yield return asyncIterator;
    }
  }

  private IEnumerable<AsyncIteratorStateMachineDecorator<ICorValue>> GetStateMachinesFromHeap([NotNull] IValueFetchOptions options,
    CancellationToken cancellationToken)
  {
    // Without heap enumeration support the result is empty; there is no fallback to the task list.
    if (!myHeapView.IsSupported)
      return Array.Empty<AsyncIteratorStateMachineDecorator<ICorValue>>();
    
    // The query uses the interface name, so instances of every implementing state machine type are
    // found. References that do not convert to an iterator decorator come back null and are
    // dropped.
    return myHeapView.GetReferencesForInstancesAndDescendantsOf("System.Runtime.CompilerServices.IAsyncStateMachine", null, cancellationToken)
      .ToCorRefs()
      .SelectNotNull(x => x.AsIteratorStateMachineSafe(options));
  }
}
