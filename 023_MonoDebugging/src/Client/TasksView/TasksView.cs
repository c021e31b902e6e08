/*
 * Builds the Tasks View graph for a debug session. A subclass supplies all tasks, the async graph
 * creator links them to the given call stacks, and the graph builder turns the result into view
 * nodes. An unsupported runtime, or a failure while the runtime is being queried, comes back as a
 * failure reason rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Async;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;

namespace Mono.Debugging.Client.TasksView;

public abstract class TasksView<TValue> : ITasksView where TValue : class
{

  public abstract bool IsSupported { get; }

  private readonly TasksViewGraphBuilder myTasksViewGraphBuilder;
  private readonly IAsyncGraphCreator<TValue> myAsyncGraphCreator;

  private readonly ILogger myLogger = Logger.GetLogger<TasksView<TValue>>();

  [NotNull]
  protected abstract IReadOnlyCollection<TaskDecorator<TValue>> GetAllTasks([NotNull] IValueFetchOptions options, CancellationToken token);

  protected TasksView([NotNull] TasksViewGraphBuilder tasksViewGraphBuilder, [NotNull] IAsyncGraphCreator<TValue> asyncGraphCreator)
  {
    myTasksViewGraphBuilder = tasksViewGraphBuilder;
    myAsyncGraphCreator = asyncGraphCreator;
  }

  public OneOf<IReadOnlyCollection<ITasksViewGraphNode>, TasksViewFailureReason> GetTasksInfo(
    IReadOnlyCollection<CallStack> callStacks, IValueFetchOptions options, CancellationToken token)
  {
    // This check runs first, so an unsupported runtime never reaches task fetching.
    if (!IsSupported)
      return TasksViewFailureReason.Unsupported;

    try
    {
      return OneOf<IReadOnlyCollection<ITasksViewGraphNode>, TasksViewFailureReason>.Success(FetchGraph(callStacks, options, token));
    }
    catch (Exception e) when (e is COMException or InterpreterException)
    {
      // COM and interpreter errors are only logged as warnings and are turned into an Unavailable
      // result for the caller.
      myLogger.Warn(e, "Failed to fetch Tasks View");
      return TasksViewFailureReason.Unavailable;
    }
    catch (Exception e)
    {
      // Any other exception is logged as an error and rethrown unchanged.
      myLogger.Error(e, "Failed to fetch Tasks View");
      throw;
    }

  }
  private IReadOnlyCollection<TasksViewGraphNode> FetchGraph([NotNull] IReadOnlyCollection<CallStack> callStacks, [NotNull] IValueFetchOptions options, CancellationToken token)
  {
    // The order of these steps matters: the task list must exist before the async graph can be
    // built, and that graph feeds node creation.
    var tasks = GetAllTasks(options, token);
    var asyncGraphNodes = myAsyncGraphCreator.Create(callStacks, tasks, options, token);
    return myTasksViewGraphBuilder.CreateNodes(callStacks, asyncGraphNodes, options);
  }
}
