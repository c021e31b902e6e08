/*
 * Execution info for a tasks view node whose state machine has a non-null async stack frame,
 * stored as given.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class StateMachineWithAsyncFrameExecutionInfo : ITasksViewNodeExecutionInfo
  {
    public StateMachineWithAsyncFrameExecutionInfo([NotNull] IStackFrame asyncStackFrame)
    {
      AsyncStackFrame = asyncStackFrame;
    }

    [NotNull]
    public IStackFrame AsyncStackFrame { get; }
  }
}
