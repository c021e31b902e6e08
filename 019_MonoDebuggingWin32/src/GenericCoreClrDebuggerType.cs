/*
 * Generic CoreCLR debugger type, exposed as one shared Instance because its constructor is
 * protected.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  public class GenericCoreClrDebuggerType : CoreClrDebuggerType
  {
    public static readonly GenericCoreClrDebuggerType Instance = new GenericCoreClrDebuggerType();

    protected GenericCoreClrDebuggerType()
    {
    }
  }
}
