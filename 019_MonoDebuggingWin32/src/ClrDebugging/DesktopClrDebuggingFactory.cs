using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.Pinvoke;

namespace Mono.Debugging.Win32.ClrDebugging
{
  /// <summary>Gives the debugging interface of the .NET Framework's hosting, which opens runtimes found in a target.</summary>
  public class DesktopClrDebuggingFactory
  {
    public ICLRDebugging Create() => ClrHosting.CreateClrDebugging();
  }
}
