/*
 * Builds a wait graph of unfinished tasks and threads for one snapshot of call stacks, and graph
 * fillers fill it in through the public methods. NodesStorage keeps one node per task UniqueId and
 * one per thread Id, so every lookup of the same task or thread reaches the same node and its
 * edges. The wait methods add synchronous or asynchronous edges between nodes, or link task nodes
 * to a ManualResetEventSlim decorator. AssignThreadIfNoCurrent and AssignTaskToThread push nodes
 * onto a thread's NodesOnThread with the frame where each one starts, and GetNodeForFrame later
 * searches those nodes to map a stack frame back to its node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Async.Graph.Nodes;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Async.Graph
{
  public class AsyncGraphBuilder<TValue, TThread>
  where TValue : class
  {
    private readonly SynchronousWaitManager mySynchronousWaitManager;
    private readonly NodesStorage myNodesStorage;
    private readonly NodesOnThreads myNodesOnThreads;

    public AsyncGraphBuilder([NotNull, ItemNotNull] IEnumerable<TaskDecorator<TValue>> tasks,
                             [NotNull, ItemNotNull] IEnumerable<CallStack> callStacks)
    {
      // Task nodes for all unfinished tasks exist before any filler runs; ToDictionary in
      // NodesOnThreads throws if two call stacks share a thread id.
      mySynchronousWaitManager = new SynchronousWaitManager();
      myNodesStorage = new NodesStorage(tasks);
      myNodesOnThreads = new NodesOnThreads(callStacks);
    }

    public void SynchronousWait([NotNull] TaskDecorator<TValue> waitingTask, [NotNull] TaskDecorator<TValue> awaitedTask)
    {
      SynchronousWait(myNodesStorage.GetOrCreate(waitingTask), myNodesStorage.GetOrCreate(awaitedTask));
    }

    public void AsynchronousWait([NotNull] TaskDecorator<TValue> waitingTask, [NotNull] TaskDecorator<TValue> awaitedTask)
    {
      AsynchronousWait(myNodesStorage.GetOrCreate(waitingTask), myNodesStorage.GetOrCreate(awaitedTask));
    }

    public void AsynchronousWait([NotNull] MoveNextRunnerDecorator<TValue> moveNextRunner, [NotNull] TaskDecorator<TValue> awaitedTask)
    {
      // Returns without adding an edge when the runner has no state machine or its task is null or
      // completed, so GetOrCreate never receives a completed task.
      AsyncStateMachineDecorator<TValue> stateMachine = moveNextRunner.GetStateMachine();
      TaskDecorator<TValue> waitingTask = stateMachine?.GetBuilder().GetTask();
      if (waitingTask == null || waitingTask.IsCompleted())
      {
        return;
      }

      TaskNode<TValue> waitingTaskNode = myNodesStorage.GetOrCreate(waitingTask);
      // The node gets the state machine here, because the NodesStorage constructor only sets it
      // for AsyncStateMachineBoxDecorator tasks.
      waitingTaskNode.StateMachine = stateMachine;
      AsynchronousWait(waitingTaskNode, myNodesStorage.GetOrCreate(awaitedTask));
    }

    public void SynchronousWait([NotNull] AsyncGraphNode waitingNode, [NotNull] TaskDecorator<TValue> awaitedTask)
    {
      SynchronousWait(waitingNode, myNodesStorage.GetOrCreate(awaitedTask));
    }

    public void SynchronousWait([NotNull] AsyncGraphNode waitingNode, [NotNull, ItemNotNull] IEnumerable<TaskDecorator<TValue>> awaitedTasks)
    {
      // Select is lazy, so the task nodes are created only when AddRange enumerates the sequence
      // inside WaitsSynchronouslyFor.
      SynchronousWait(waitingNode, awaitedTasks.Select(x => myNodesStorage.GetOrCreate(x)));
    }

    public void SynchronousWait([NotNull] AsyncGraphNode waitingNode, [NotNull] TaskNode<TValue> awaitedNode)
    {
      waitingNode.WaitsSynchronouslyFor(awaitedNode);
    }

    public void SynchronousWait([NotNull] ManualResetEventSlimDecorator<TValue> mres, [NotNull] TaskDecorator<TValue> awaitedTask)
    {
      SynchronousWait(mres, myNodesStorage.GetOrCreate(awaitedTask));
    }

    public void SynchronousWait([NotNull] ManualResetEventSlimDecorator<TValue> mres, [NotNull] TaskNode<TValue> awaitedNode)
    {
      mySynchronousWaitManager.Add(mres, awaitedNode);
    }

    [NotNull]
    public IReadOnlyCollection<TaskNode<TValue>> GetWaitingNodes([NotNull] ManualResetEventSlimDecorator<TValue> mres)
    {
      // Returns a copied array, or an empty one when nothing was recorded for this decorator.
      return mySynchronousWaitManager.Get(mres);
    }

    public void SynchronousWait([NotNull] AsyncGraphNode waitingNode, [NotNull, ItemNotNull] IEnumerable<TaskNode<TValue>> awaitedNodes)
    {
      waitingNode.WaitsSynchronouslyFor(awaitedNodes);
    }

    public void AsynchronousWait([NotNull] AsyncGraphNode waitingNode, [NotNull] TaskNode<TValue> awaitedNode)
    {
      waitingNode.WaitsAsynchronouslyFor(awaitedNode);
    }

    [NotNull]
    public IReadOnlyCollection<AsyncGraphNode> GetNodes()
    {
      return myNodesStorage.GetAllNodes();
    }

    [NotNull]
    public AsyncGraphNode GetNodeForFrameOrThrow([NotNull] IStackFrame frame)
    {
      // Same lookup as GetNodeForFrame, but throws InvalidOperationException instead of returning
      // null.
      return GetNodeForFrame(frame) ?? throw new InvalidOperationException($"Node was requested for {frame}, but a node was not found");
    }

    [CanBeNull]
    public AsyncGraphNode GetNodeForFrame([NotNull] IStackFrame frame)
    {
      // The frame's thread must have a call stack given to the constructor, or the dictionary
      // indexer in NodesOnThreads throws KeyNotFoundException.
      return myNodesOnThreads.Get(frame).GetNodeAt(frame.Index);
    }

    [NotNull]
    public AsyncGraphNode AssignThreadIfNoCurrent([NotNull] IThread thread)
    {
      NodesOnThread nodesOnThread = myNodesOnThreads.Get(thread);
      AsyncGraphNode currentNode = nodesOnThread.Current;

      // A thread that already has a node keeps it, and no thread node is created.
      if (currentNode != null)
      {
        return currentNode;
      }

      ThreadNode<TThread> threadNode = myNodesStorage.GetOrCreate((IThread<TThread>) thread);

      // The thread node starts at the last frame index, so a 5-frame stack gives start index 4 and
      // the node covers frames from 4 down to the next node's start plus one.
      SetCurrent(threadNode, thread, nodesOnThread.FramesCount - 1);
      return threadNode;
    }

    public void AssignTaskToThread([NotNull] TaskDecorator<TValue> task, [NotNull] IThread thread, [NotNull] IStackFrame stackFrame)
    {
      TaskNode<TValue> taskNode = myNodesStorage.GetOrCreate(task);
      // SetCurrent skips the push when this task node is already the thread's current node.
      SetCurrent(taskNode, thread, stackFrame.Index);
    }

    private void SetCurrent([NotNull] AsyncGraphNode node, [NotNull] IThread thread, int startIndex)
    {
      NodesOnThread nodesOnThread = myNodesOnThreads.Get(thread);

      nodesOnThread.SetCurrent(node, startIndex);
    }

    private class NodesStorage
    {
      private readonly ILogger myLogger = Logger.GetLogger<NodesStorage>();

      private readonly Dictionary<long, ThreadNode<TThread>> myThreadsMap = new Dictionary<long, ThreadNode<TThread>>();
      private readonly Dictionary<long, TaskNode<TValue>> myTasksMap = new Dictionary<long, TaskNode<TValue>>();

      public NodesStorage([NotNull] IEnumerable<TaskDecorator<TValue>> tasks)
      {
        // Completed tasks are filtered out first, because GetOrCreate asserts that every task it
        // receives is not completed.
        IEnumerable<TaskDecorator<TValue>> taskValues = tasks.Where(x => x.NotCompleted());
        foreach (TaskDecorator<TValue> task in taskValues)
        {
          TaskNode<TValue> taskNode = GetOrCreate(task);

          if (task is AsyncStateMachineBoxDecorator<TValue> stateMachineBoxDecorator)
          {
            taskNode.StateMachine = stateMachineBoxDecorator.GetStateMachine();
          }
        }
      }

      [NotNull]
      public TaskNode<TValue> GetOrCreate([NotNull] TaskDecorator<TValue> task)
      {
        myLogger.Assert(task.NotCompleted(), "An attempt was made to create a node from a completed task");

        // The factory runs only for a new UniqueId, so equal tasks share one node.
        return myTasksMap.GetOrCreateValue(task.UniqueId, () => new TaskNode<TValue>(task));
      }

      [NotNull]
      public ThreadNode<TThread> GetOrCreate([NotNull] IThread<TThread> thread)
      {
        return myThreadsMap.GetOrCreateValue(thread.Id, () => new ThreadNode<TThread>(thread));
      }

      [NotNull]
      public IReadOnlyCollection<AsyncGraphNode> GetAllNodes()
      {
        // Thread nodes come first, then task nodes; Union drops duplicates by Equals, and ToArray
        // returns a snapshot.
        return myThreadsMap.Values.Union<AsyncGraphNode>(myTasksMap.Values).ToArray();
      }
    }

    private class NodesOnThreads
    {
      private readonly Dictionary<long, CallStack> myThreadToCallStackMap;
      private readonly Dictionary<long, NodesOnThread> myMap = new Dictionary<long, NodesOnThread>();

      public NodesOnThreads([NotNull, ItemNotNull] IEnumerable<CallStack> callStacks)
      {
        myThreadToCallStackMap = callStacks.ToDictionary(x => x.ThreadId);
      }

      [NotNull]
      public NodesOnThread Get([NotNull] IThread thread)
      {
        // A NodesOnThread is created lazily, once per thread id, around that thread's call stack.
        return myMap.GetOrCreateValue(thread.Id, () => new NodesOnThread(myThreadToCallStackMap[thread.Id]));
      }

      [NotNull]
      public NodesOnThread Get([NotNull] IStackFrame frame)
      {
        return Get(frame.CallStack.Thread);
      }
    }

    private class SynchronousWaitManager
    {
      public void Add([NotNull] ManualResetEventSlimDecorator<TValue> mres, [NotNull] TaskNode<TValue> awaitedNode)
      {
        myMap.Add(mres, awaitedNode);
      }

      [NotNull]
      public IReadOnlyCollection<TaskNode<TValue>> Get([NotNull] ManualResetEventSlimDecorator<TValue> mres)
      {
        return myMap.TryGetValues(mres, out var values) ? values.ToArray() : Array.Empty<TaskNode<TValue>>();
      }

      private readonly OneToListMap<ManualResetEventSlimDecorator<TValue>, TaskNode<TValue>> myMap = new OneToListMap<ManualResetEventSlimDecorator<TValue>, TaskNode<TValue>>();
    }
  }
}
