/*
 * Execution info for a task node backed by a delegate and no stack frame. It adds the delegate's
 * optional source information to the frameless method identity.
 */
using Mono.Debugging.Client.Values.DelegateSubscribers;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class AsyncDelegateExecutionInfo : NoFrameExecutionInfo
  {
    /// <summary>A delegate whose method has source (symbols) counts as user code.</summary>
    public AsyncDelegateExecutionInfo(System.Guid? mvid, uint? methodToken, string methodQualifiedName, DelegateSourceInfo? delegateSourceInfo)
      : base(mvid, methodToken, methodQualifiedName, delegateSourceInfo != null)
    {
      DelegateSourceInfo = delegateSourceInfo;
    }

    public DelegateSourceInfo? DelegateSourceInfo { get; }
  }
}
