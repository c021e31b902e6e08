using Mono.Debugging.Client.Values.DelegateSubscribers;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// Delegate-based async work with no frame; the source info stays null unless set.
  /// </summary>
  public class AsyncDelegateExecutionInfo : NoFrameExecutionInfo
  {
    public DelegateSourceInfo? DelegateSourceInfo { get; }
  }
}
