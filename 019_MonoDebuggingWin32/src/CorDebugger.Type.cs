/*
 * Marker debugger type for Cor session components; only subclasses construct it.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  public class CorDebuggerType : DebuggerType
  {
    protected CorDebuggerType()
    {
    }
  }
}
