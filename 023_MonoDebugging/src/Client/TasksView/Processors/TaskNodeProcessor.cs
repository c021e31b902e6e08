/*
 * Fills the Tasks view's task nodes from the async graph's task nodes. The mapper claims
 * `TaskNode` graph nodes and creates empty `TasksViewTaskNode` objects. `ProcessNodes` then fills
 * every node in a batch, so each node must already be in `map`. Per batch, it builds the task id
 * map and the state-machine-to-async-frame map once. Per node, it sets the execution info, status,
 * waits-for list, task id and parent id. Execution info is chosen by a fallback chain: thread
 * frames, then an async frame from the call stacks, then state machine metadata, then the task's
 * delegate, and finally a label from the task's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Debugger.Common;
using JetBrains;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.TasksView.Nodes.Execution;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Async;

namespace Mono.Debugging.Client.TasksView.Processors
{
  public class TaskNodeProcessor<TValue, TModule, TThread, TFrame> : IAsyncGraphNodeMapper
    where TValue : class
  {
    public TaskNodeProcessor([NotNull] IDebuggerSession debuggerSession,
                             [NotNull] FramesFilterer framesFilterer,
                             [NotNull] IThreadsManager<TThread> threadsManager,
                             [NotNull] TaskIdManager<TValue> taskIdManager,
                             [NotNull] IAsyncMethodInfoProvider<TValue, TModule, TFrame> asyncMethodInfoProvider)
    {
      this.debuggerSession = debuggerSession;
      this.framesFilterer = framesFilterer;
      this.threadsManager = threadsManager;
      this.taskIdManager = taskIdManager;
      this.asyncMethodInfoProvider = asyncMethodInfoProvider;
    }

    public bool IsApplicable(IAsyncGraphNode asyncGraphNode) =>
      asyncGraphNode is TaskNode<TValue>;

    public TasksViewGraphNode CreateNode(IAsyncGraphNode asyncGraphNode) =>
      new TasksViewTaskNode();

    public void ProcessNodes(IEnumerable<IAsyncGraphNode> asyncGraphNodes, IEnumerable<CallStack> callStacks, IValueFetchOptions options, IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      // The cast assumes every node is an `ITaskNode<TValue>`, and `ToArray` throws on the first
      // node that is not. Materialising the sequence also means it is enumerated once, yet used
      // both for the id map and for the loop.
      var taskNodes = asyncGraphNodes.Cast<ITaskNode<TValue>>().ToArray();
      // Both lookup tables are built once for the whole batch, so each per-node lookup is a
      // dictionary hit rather than a fresh scan of the tasks or the call stacks.
      var taskIdsMap = GetTaskIdsMap(taskNodes, options);
      var stateMachineToStackFrameMap = GetStateMachineToStackFrameMap(callStacks);
      foreach (var node in taskNodes)
      {
        // A node missing from `map` makes the indexer throw. A mapped node of the wrong type
        // becomes null through `as`, and that null is turned into `InvalidOperationException`.
        var tasksViewNode = map[node] as TasksViewTaskNode ?? throw new InvalidOperationException();
        ProcessNode(node, tasksViewNode, options, taskIdsMap, stateMachineToStackFrameMap, map);
      }
    }

    private void ProcessNode(
      [NotNull] ITaskNode<TValue> taskNode,
      [NotNull] TasksViewTaskNode tasksViewTaskNode,
      [NotNull] IValueFetchOptions options,
      [NotNull] IReadOnlyDictionary<TaskDecorator<TValue>, int> taskIdMap,
      [NotNull] IReadOnlyDictionary<long, AsyncStackFrame<TFrame>> stateMachineToStackFrameMap,
      [NotNull] IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      var task = taskNode.Task;
      tasksViewTaskNode.ExecutionInfo = GetExecutionInfo(taskNode, options, stateMachineToStackFrameMap);
      tasksViewTaskNode.Status = GetStatus(taskNode);
      tasksViewTaskNode.WaitsFor = GetWaitsFor(taskNode, map);
      tasksViewTaskNode.TaskId = GetTaskId(task, taskIdMap);
      tasksViewTaskNode.ParentId = GetParentId(task, taskIdMap);
    }

    [CanBeNull]
    private static int? GetParentId([NotNull] TaskDecorator<TValue> task, [NotNull] IReadOnlyDictionary<TaskDecorator<TValue>, int> taskIdMap)
    {
      // The parent id ends up null in two cases: the task has no parent, or the parent task was
      // not given an id in this batch's map.
      var parentTask = task.GetParent();
      if (parentTask == null)
        return null;
      return GetTaskId(parentTask, taskIdMap);
    }

    [CanBeNull]
    private static int? GetTaskId(
      [NotNull] TaskDecorator<TValue> task,
      [NotNull] IReadOnlyDictionary<TaskDecorator<TValue>, int> taskIdMap)
    {
      // Tasks that the id manager gave no id get null instead of an exception.
      if (taskIdMap.TryGetValue(task, out var id))
        return id;
      return null;
    }

    [CanBeNull]
    private ITasksViewNodeExecutionInfo GetExecutionInfo(
      [NotNull] ITaskNode<TValue> taskNode,
      [NotNull] IValueFetchOptions options,
      [NotNull] IReadOnlyDictionary<long, AsyncStackFrame<TFrame>> stateMachineToStackFrameMap)
    {
      // A node that is actually running on a thread takes precedence, and it is shown with that
      // thread's filtered frames.
      var nodeExecutionInfo = taskNode.ExecutionInfo;
      if (nodeExecutionInfo != null)
        return GetSyncExecutionInfo(nodeExecutionInfo);

      if (taskNode.StateMachine != null)
      {
        // A live async frame in the collected call stacks is preferred over metadata-only
        // information about the same state machine.
        var stateMachineExecutionInfo = GetAsyncFrameExecutionInfo(taskNode.StateMachine, stateMachineToStackFrameMap);
        if (stateMachineExecutionInfo != null)
          return stateMachineExecutionInfo;
        
        var noFrameExecutionInfo = GetAsyncNoFrameExecutionInfo(taskNode.StateMachine);
        if (noFrameExecutionInfo != null)
          return noFrameExecutionInfo;
      }

      // Tasks started from a delegate are described by the delegate's target method.
      var action = taskNode.Task.GetAction();
      if (action != null)
      {
        var asyncDelegateExecutionInfo = GetAsyncDelegateExecutionInfo(options, action);
        if (asyncDelegateExecutionInfo != null)
          return asyncDelegateExecutionInfo;
      }

      // This is the last resort and never returns null, so the whole method returns null only if
      // `GetFromTaskClass` is never reached, which cannot happen.
      return GetFromTaskClass(taskNode.Task);
    }

    [CanBeNull]
    private AsyncDelegateExecutionInfo GetAsyncDelegateExecutionInfo(
      [NotNull] IValueFetchOptions options,
      [NotNull] IDelegateValueRole<TValue> taskAction)
    {
      // Returns null when the delegate's method metadata cannot be read. The same
      // `AllowFullInvokes` setting is passed to both delegate queries.
      var methodInfo = taskAction.GetMethodPropertyAsMetadata(options.AllowFullInvokes());
      if (methodInfo == null) return null;

      var delegateMethodSymbols =
        taskAction.GetDelegateMethodSymbolsInfo(options.AllowFullInvokes(), debuggerSession);

      // Short names with type aliases and no parameter list keep the label compact, without
      // assembly or namespace qualification.
      var methodFormatting = new MethodFormattingOptions()
      {
        AssemblyQualification = false,
        FullyQualifiedNames = false,
        UseTypeAliases = true,
        IgnoreParameters = true
      };
      // `Mvid` is null when the declaring type's assembly is unavailable.
      return new AsyncDelegateExecutionInfo(
        methodInfo.DeclaringType.Assembly?.Mvid,
        methodInfo.MetadataToken,
        methodInfo.FormatCSharp(methodFormatting),
        delegateMethodSymbols);
    }

    [CanBeNull]
    private StateMachineWithoutFrameExecutionInfo GetAsyncNoFrameExecutionInfo(
      [NotNull] AsyncStateMachineDecorator<TValue> stateMachine)
    {
      // Looks up the method behind the state machine using only symbols held in memory. A null
      // result means no frameless info, and the chain then falls through to the delegate.
      var methodInfo = asyncMethodInfoProvider.Retrieve(stateMachine, SymbolsSourceType.InMemoryStorage);

      // This local function reads the captured `methodInfo`, but it is only called after the null
      // check below. When just one name is empty the dot is still kept, so `TypeName` "Worker"
      // with an empty `MethodName` yields "Worker.".
      string GetMethodName()
      {
        if (methodInfo.TypeName.IsNullOrEmpty() &&
            methodInfo.MethodName.IsNullOrEmpty())
        {
          return UNKNOWN_METHOD;
        }

        return $"{methodInfo.TypeName}.{methodInfo.MethodName}";
      }

      if (methodInfo == null) return null;

      var awaitPoint = methodInfo.SequencePointAtAwait;

      // Without a sequence point at the await, the symbol URL is null and all four positions are
      // 0. Note that `methodName` here is the bare method name, while the display name passed
      // below includes the type.
      var sourceLocation = new SourceLocation(
        methodName: methodInfo.MethodName,
        symbolUrl: awaitPoint?.Document.Url as Debugger.Common.ManagedSymbols.IManagedSymbolUrl,
        line: awaitPoint?.StartLine ?? 0,
        column: awaitPoint?.StartColumn ?? 0,
        endLine: awaitPoint?.EndLine ?? 0,
        endColumn: awaitPoint?.EndColumn ?? 0);

      return new StateMachineWithoutFrameExecutionInfo(
        methodInfo.Mvid,
        methodInfo.MethodToken,
        sourceLocation,
        HasUserCode(methodInfo),
        GetMethodName());
    }

    [CanBeNull]
    private static StateMachineWithAsyncFrameExecutionInfo GetAsyncFrameExecutionInfo(
      [NotNull] AsyncStateMachineDecorator<TValue> stateMachine,
      [NotNull] IReadOnlyDictionary<long, AsyncStackFrame<TFrame>> stateMachineToStackFrameMap)
    {
      // The lookup key is the state machine's `UniqueId`, while the map is keyed by
      // `AsyncAsyncStateMachine.Id`. A frame is found only where these two values agree.
      var stackFrame = stateMachineToStackFrameMap.GetValueOrDefault(stateMachine.UniqueId);
      if (stackFrame == null)
        return null;
      return new StateMachineWithAsyncFrameExecutionInfo(stackFrame);
    }

    [NotNull]
    private SyncExecutionInfo GetSyncExecutionInfo([NotNull] IExecutionInfo executionInfo)
    {
      // Only the frames are filtered. The original thread id is kept, so `GetStatus` can still
      // resolve the thread.
      var filteredFrames = framesFilterer.FilterFrames(executionInfo.GetFrames().ToArray());
      return new SyncExecutionInfo(executionInfo.ThreadId, filteredFrames);
    }

    [NotNull]
    private static NoFrameExecutionInfo GetFromTaskClass(
      [NotNull] TaskDecorator<TValue> taskObject)
    {
      var type = taskObject.Type;

      string taskDescription;
      // Known runtime helper task types are matched by full generic definition name and labelled
      // with the public API that creates them. For example, a `Task+WhenAllPromise` shows as
      // "Task.WhenAll", and a name ending in `1 matches whatever its type argument is.
      switch (type.GetGenericTypeDefinition().FullName)
      {
        case "System.Threading.Tasks.Task+DelayPromise":
          taskDescription = "Task.Delay";
          break;
        case "System.Threading.Tasks.Task+DelayPromiseWithCancellation":
          taskDescription = "Task.Delay";
          break;
        case "System.Threading.Tasks.Task+WhenAllPromise":
          taskDescription = "Task.WhenAll";
          break;
        case "System.Threading.Tasks.Task+TwoTaskWhenAnyPromise`1":
          taskDescription = "Task.WhenAny";
          break;
        case "System.Threading.Tasks.TaskFactory+CompleteOnInvokePromise":
          taskDescription = "Task.WhenAny";
          break;
        case "System.Threading.Tasks.TaskFactory+CompleteOnInvokePromise`1":
          taskDescription = "Task.WhenAny";
          break;
        case "System.Threading.Tasks.ContinuationTaskFromTask":
          taskDescription = "Task.ContinueWith";
          break;
        case "System.Threading.Tasks.ContinuationResultTaskFromTask`1":
          taskDescription = "Task.ContinueWith";
          break;
        case "System.Threading.Tasks.UnwrapPromise`1":
          taskDescription = "Task.Run";
          break;
        case "System.Threading.Tasks.Task+CancellationPromise`1":
          taskDescription = "Task.WaitAsync";
          break;
        case "System.Threading.Tasks.ValueTask`1+ValueTaskSourceAsTask":
          taskDescription = "ValueTask.AsTask";
          break;
        case "System.Threading.Tasks.ValueTask+ValueTaskSourceAsTask":
          taskDescription = "ValueTask.AsTask";
          break;
        default:
          // Any other task type is shown by its short C# name with type aliases.
          taskDescription = type.FormatCSharp(PresentationOptions.Default.WithOverridden(options =>
          {
            options.FullyQualifiedNames = false;
            options.UseTypeAliases = true;
          }));
          break;
      }

      // The result carries no method token, because only the task type, not a method, is known
      // here.
      return new NoFrameExecutionInfo(
        type.Assembly?.Mvid,
        null,
        taskDescription,
        false);
    }

    [NotNull]
    private static IReadOnlyDictionary<long, AsyncStackFrame<TFrame>> GetStateMachineToStackFrameMap(
      [NotNull] IEnumerable<CallStack> callStacks)
    {
      // `ToDictionary` throws on a duplicate key, so the async frames across all call stacks must
      // carry distinct state machine ids.
      return callStacks
        .SelectMany(x => x.GetAsyncFrames<TFrame>())
        .ToDictionary(x => x.AsyncAsyncStateMachine.Id);
    }

    [NotNull]
    private IReadOnlyDictionary<TaskDecorator<TValue>, int> GetTaskIdsMap(
      [NotNull] IEnumerable<ITaskNode<TValue>> taskNodes,
      [NotNull] IValueFetchOptions options)
    {
      var tasks = taskNodes.Select(x => x.Task);
      return taskIdManager.GetTaskIds(tasks, options);
    }

    /// <summary>
    /// The checks run in priority order. Any synchronous wait means Blocked, and so does an
    /// execution info with a `Next` node. Otherwise the running thread decides between Deadlocked,
    /// Blocked and Active. A node with no execution info is Awaiting if it waits asynchronously on
    /// something, and Scheduled if not.
    /// </summary>
    private TasksViewNodeStatus GetStatus(
      [NotNull] IAsyncGraphNode graphNode)
    {
      if (!graphNode.WaitsSynchronously().IsEmpty())
      {
        return TasksViewNodeStatus.Blocked;
      }

      var executionInfo = graphNode.ExecutionInfo;
      if (executionInfo != null)
      {
        if (executionInfo.Next != null)
        {
          return TasksViewNodeStatus.Blocked;
        }

        var threadId = executionInfo.ThreadId;
        // Throws if the thread id is unknown to the threads manager, so every execution info must
        // refer to a live thread.
        var thread = threadsManager.GetThreadByIdOrThrow(threadId);

        if (IsDeadLocked(thread))
        {
          return TasksViewNodeStatus.Deadlocked;
        }

        return !IsBlocked(thread)
          ? TasksViewNodeStatus.Active
          : TasksViewNodeStatus.Blocked;
      }

      return !graphNode.WaitsAsynchronously().IsEmpty() ? TasksViewNodeStatus.Awaiting : TasksViewNodeStatus.Scheduled;
    }

    /// <summary>
    /// Overridable hook; the default implementation never reports a deadlock.
    /// </summary>
    protected virtual bool IsDeadLocked([NotNull] IThread thread) => false;

    /// <summary>
    /// Tests a single flag bit, so a thread in `WaitSleepJoin` counts as blocked even when other
    /// state flags are also set.
    /// </summary>
    private bool IsBlocked(
      [NotNull] IThread thread) => (thread.GetState() & ThreadState.WaitSleepJoin) != 0;

    [NotNull, ItemNotNull]
    private static IReadOnlyCollection<TasksViewGraphNode> GetWaitsFor(
      [NotNull] IAsyncGraphNode graphNode,
      [NotNull] IReadOnlyDictionary<IAsyncGraphNode, TasksViewGraphNode> map)
    {
      // `Union` removes duplicates between the asynchronous and synchronous waits. `Next` is
      // appended afterwards without that check.
      var nodes = graphNode
        .WaitsAsynchronously()
        .Union(graphNode.WaitsSynchronously());

      var next = graphNode.ExecutionInfo?.Next;
      if (next != null) nodes = nodes.Append(next);

      return nodes
        .SelectNotNull(node => map[node])
        .ToList();
    }

    /// <summary>
    /// Shown when the method info has neither a type name nor a method name.
    /// </summary>
    private const string UNKNOWN_METHOD = "[Unknown]";

    private readonly IDebuggerSession debuggerSession;
    private readonly FramesFilterer framesFilterer;
    private readonly IThreadsManager<TThread> threadsManager;
    private readonly TaskIdManager<TValue> taskIdManager;
    private readonly IAsyncMethodInfoProvider<TValue, TModule, TFrame> asyncMethodInfoProvider;

    /// <summary>
    /// Returns true only when `IsDebuggerHidden` is explicitly false, with null treated as hidden.
    /// There must also be a sequence point at the await whose document origin is `NONE`.
    /// </summary>
    internal static bool HasUserCode([NotNull] AsyncMethodInfo methodInfo) =>
      (methodInfo.IsDebuggerHidden ?? true) is false &&
      methodInfo.SequencePointAtAwait is { Document.Origin: DebugDataOrigin.NONE };
  }
}
