using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Runtime;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Common base of the UWP and generic CoreClr debugger types.
  /// </summary>
  public class CoreClrDebuggerType : CorDebuggerType
  {
    protected CoreClrDebuggerType()
    {
    }
  }
}
