/*
 * UWP CoreCLR debugger type, exposed as one shared Instance because its constructor is protected.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  public class UWPCoreClrDebuggerType : CoreClrDebuggerType
  {
    public static readonly UWPCoreClrDebuggerType Instance = new UWPCoreClrDebuggerType();

    protected UWPCoreClrDebuggerType()
    {
    }
  }
}
