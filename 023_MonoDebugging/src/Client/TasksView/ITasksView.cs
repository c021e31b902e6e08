using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Async;
using Mono.Debugging.Client.TasksView.Nodes;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.TasksView
{
  /// <summary>
  /// The debuggee's tasks and threads as a graph of who waits for whom.
  /// </summary>
  public interface ITasksView
  {
    bool IsSupported { get; }

    OneOf<IReadOnlyCollection<ITasksViewGraphNode>, TasksViewFailureReason> GetTasksInfo(
      IReadOnlyCollection<CallStack> callStacks, IValueFetchOptions options, CancellationToken token);
  }
}
