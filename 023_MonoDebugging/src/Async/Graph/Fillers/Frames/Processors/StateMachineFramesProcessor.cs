/*
 * Shared base for processors that find an async state machine in a stack frame. Subclasses decide
 * applicability and extract the machine. ProcessBefore then links the machine's pending task to
 * the frame's thread in the graph builder. ProcessAfter is empty, so every graph change happens in
 * ProcessBefore.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public abstract class StateMachineFramesProcessor<TValue, TThread, TFrame> : IStackFramesProcessor<TValue, TThread, TFrame>
  where TValue : class
{
  public abstract bool IsApplicable(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder);


  [CanBeNull]
  protected abstract AsyncStateMachineDecorator<TValue> GetStateMachineFromFrame([NotNull] IStackFrame<TFrame> stackFrame);


  public void ProcessBefore(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
    var machine = GetStateMachineFromFrame(stackFrame);
    if (machine is null)
    {
      return;
    }

    // An async iterator whose value-or-end promise has already completed is skipped before its
    // builder's task is consulted.
    if (machine is AsyncIteratorStateMachineDecorator<TValue> iteratorStateMachine &&
        iteratorStateMachine.GetPromiseOfValueOrEnd()
                            .IsCompleted())
    {
      return;
    }

    var builder = machine.GetBuilder();
    var task = builder?.GetTask();
    // A missing builder, a builder with no task, or a task that has already completed all leave
    // the graph unchanged, so only pending tasks get a thread.
    if (task is null || task.IsCompleted())
    {
      return;
    }

    // The frame is passed along with the task and thread.
    graphBuilder.AssignTaskToThread(task, stackFrame.GetThread(), stackFrame);
  }

  public void ProcessAfter(IStackFrame<TFrame> stackFrame, AsyncGraphBuilder<TValue, TThread> graphBuilder)
  {
  }
}
