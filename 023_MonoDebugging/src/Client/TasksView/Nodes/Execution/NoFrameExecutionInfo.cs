/*
 * Immutable execution info for a tasks view node with no stack frame. The method is identified by
 * an optional Mvid and metadata token, a required qualified name and a user-code flag.
 */
using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class NoFrameExecutionInfo : ITasksViewNodeExecutionInfo
  {
    public NoFrameExecutionInfo(
      Guid? mvid,
      uint? methodToken,
      [NotNull] string methodQualifiedName,
      bool isUserCode)
    {
      Mvid = mvid;
      MethodToken = methodToken;
      MethodQualifiedName = methodQualifiedName;
      IsUserCode = isUserCode;
    }

    public Guid? Mvid { get; }
    public uint? MethodToken { get; }
    [NotNull]
    public string MethodQualifiedName { get; }
    public bool IsUserCode { get; }
  }
}
