/*
 * Frameless execution info for a state machine that adds an optional source location. Unlike the
 * delegate variant, the caller passes the user-code flag directly.
 */
using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class StateMachineWithoutFrameExecutionInfo : NoFrameExecutionInfo
  {
    public StateMachineWithoutFrameExecutionInfo(
      Guid? mvid,
      uint? methodToken,
      [CanBeNull] SourceLocation sourceLocation,
      bool isUserCode,
      string methodQualifiedName)
    : base(mvid, methodToken, methodQualifiedName, isUserCode)
    {
      SourceLocation = sourceLocation;
    }

    [CanBeNull]
    public SourceLocation SourceLocation { get; }
  }
}
