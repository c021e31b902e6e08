/*
 * CoreCLR flavour of the Cor debugger type; only subclasses construct it.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  public class CoreClrDebuggerType : CorDebuggerType
  {
    protected CoreClrDebuggerType()
    {
    }
  }
}
