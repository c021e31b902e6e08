using System;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A stop or an exit of the debuggee: the process, the thread that stopped and the break event it hit, if any.
  /// </summary>
  public class TargetEventArgs : EventArgs
  {
    public TargetEventArgs(TargetEventType type)
    {
      Type = type;
    }

    public TargetEventType Type { get; }

    public ProcessInfo Process { get; set; }

    public IThread Thread { get; set; }

    public BreakEvent BreakEvent { get; set; }
  }
}
