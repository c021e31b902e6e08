/*
 * Feeds the generic tasks view with tasks found on the debuggee heap. Whether the view is
 * supported depends entirely on the heap view. The task list comes from enumerating every instance
 * of System.Threading.Tasks.Task and its subclasses, each wrapped as a task decorator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Async;
using Mono.Debugging.Async.Graph;
using Mono.Debugging.Async.Graph.Fillers.Tasks;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.TasksView;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.HeapView;
using Mono.Debugging.Win32.MetadataLite;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.TasksView;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorTasksView : TasksView<ICorValue>
{
  private readonly IHeapView myHeapView;
  
  public CorTasksView(
    [NotNull] IHeapView heapView, 
    [NotNull] TasksViewGraphBuilder tasksViewGraphBuilder, 
    [NotNull] AsyncGraphCreator<ICorValue, ICorThread, ICorFrame> asyncGraphCreator) 
    : base(tasksViewGraphBuilder, asyncGraphCreator)
  {
    myHeapView = heapView;
  }

  /// <summary>
  /// When the heap view cannot enumerate instances, the whole tasks view reports itself
  /// unsupported.
  /// </summary>
  public override bool IsSupported => myHeapView.IsSupported;

  protected override IReadOnlyCollection<TaskDecorator<ICorValue>> GetAllTasks(
    IValueFetchOptions options, CancellationToken token)
  {
    // Subclasses such as Task<TResult> are included. ToArray runs the heap walk once, at call
    // time, so the returned collection is fixed.
    return myHeapView.GetReferencesForInstancesAndDescendantsOf("System.Threading.Tasks.Task", null, token).ToCorRefs()
      .Select(reference => reference.AsTask(options)).ToArray();
  }
}
