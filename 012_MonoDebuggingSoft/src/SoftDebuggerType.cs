using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// The Mono soft debugger: session components marked with this type are created only for its sessions.
  /// </summary>
  public class SoftDebuggerType : DebuggerType
  {
    public static readonly SoftDebuggerType Instance = new SoftDebuggerType();
  }
}
