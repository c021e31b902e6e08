/*
 * Execution info for synchronous work: a thread id plus a non-null read-only collection of that
 * thread's stack frames, both fixed at construction.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class SyncExecutionInfo : ITasksViewNodeExecutionInfo
  {
    public SyncExecutionInfo(long threadId, [NotNull] IReadOnlyCollection<IStackFrame> frames)
    {
      ThreadId = threadId;
      Frames = frames;
    }
    public long ThreadId { get; }
    [NotNull]
    public IReadOnlyCollection<IStackFrame> Frames { get; }
  }
}
