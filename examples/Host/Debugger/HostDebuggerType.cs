// The kind of debugger the host plays; its own session components are registered only for sessions of this kind.
using Mono.Debugging.Autofac;

namespace Host.Debugger
{
  public class HostDebuggerType : DebuggerType
  {
    public static readonly HostDebuggerType Instance = new HostDebuggerType();
  }
}
