/*
 * Handles frames of a spin-then-block wait. ProcessBefore makes the frame's thread current in the
 * graph builder, and ProcessAfter links the frame's node to what it waits on. It first tries the
 * task held as the frame's this value. Only when there is none does it fall back to a local named
 * mres, linking to the graph nodes the builder returns for that event. Each path returns without
 * changing the graph when there is nothing pending.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class TaskSpinThenBlockingWaitProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  private readonly IDebuggerSession myDebuggerSession;


  protected abstract bool IsSpinThenBlockingWait([NotNull] IStackFrame<TFrame> stackFrame);


  protected TaskSpinThenBlockingWaitProcessor([NotNull] IDebuggerSession debuggerSession)
  {
    myDebuggerSession = debuggerSession;
  }


  public bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder) =>
    IsSpinThenBlockingWait(stackFrame);

  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    graphBuilder.AssignThreadIfNoCurrent(stackFrame.GetThread());
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    var task = GetTaskFromFrame(stackFrame);
    // A task found in this takes priority. The method returns after handling it, even when a
    // completed task means no link is made, so the mres local is then never read.
    if (task != null)
    {
      CreateLinkUsingTask(task, stackFrame, graphBuilder);
      return;
    }

    var mres = GetMresFromFrame(stackFrame);
    if (mres != null)
    {
      CreateLinkUsingMres(mres, stackFrame, graphBuilder);
    }
  }


  private static void CreateLinkUsingTask(
    [NotNull] TaskDecorator<TValue>    task,
    [NotNull] IStackFrame<TFrame>      stackFrame,
    [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder
  )
  {
    // A completed task gives no wait, and the frame's node is not looked up at all.
    if (task.IsCompleted())
    {
      return;
    }

    var currentNode = graphBuilder.GetNodeForFrameOrThrow(stackFrame);
    graphBuilder.SynchronousWait(currentNode, task);
  }

  private static void CreateLinkUsingMres(
    [NotNull] ManualResetEventSlimDecorator<TValue> mres,
    [NotNull] IStackFrame<TFrame>        stackFrame,
    [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder
  )
  {
    // The builder is asked for nodes tied to this event. If there are none, no link is made and
    // the frame's node is never fetched, so a missing node cannot throw here.
    var waitingNodes = graphBuilder.GetWaitingNodes(mres);
    if (waitingNodes.IsEmpty())
    {
      return;
    }

    var currentNode = graphBuilder.GetNodeForFrameOrThrow(stackFrame);
    graphBuilder.SynchronousWait(currentNode, waitingNodes);
  }


  [CanBeNull]
  private ManualResetEventSlimDecorator<TValue> GetMresFromFrame([NotNull] IStackFrame<TFrame> stackFrame)
  {
    var values = stackFrame.GetLocalVariables2(myDebuggerSession.EvaluationOptions);
    // SingleOrDefault throws if more than one local is named mres. With no such local, or one that
    // isn't an IValue, the result is null.
    var mres = (values.SingleOrDefault(x => x.SimpleName == "mres") as IValue<TValue>);
    return mres?.ValueReference
      .AsManualResetEventSlimSafeNoThrow(myDebuggerSession.EvaluationOptions);
  }

  [CanBeNull]
  private TaskDecorator<TValue> GetTaskFromFrame([NotNull] IStackFrame<TFrame> stackFrame)
  {
    var thisValue = (stackFrame.GetThis(myDebuggerSession.EvaluationOptions) as IValue<TValue>);
    return thisValue?.ValueReference
      .AsTaskSafe(myDebuggerSession.EvaluationOptions);
  }
}
