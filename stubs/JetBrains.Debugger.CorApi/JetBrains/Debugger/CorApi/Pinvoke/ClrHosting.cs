// Stand-in for the CLR debugging API binding's calls into the .NET Framework's native hosting (mscoree): Windows' native calls that this stand-in does not make.
using System;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.Pinvoke
{
  public static class ClrHosting
  {
    /// <summary>The debugging interface of the installed runtime of the version (e.g. v4.0.30319).</summary>
    public static ICorDebug CreateCorDebug(string runtimeVersion) =>
      throw new PlatformNotSupportedException($"The debugging interface of the CLR {runtimeVersion} comes from the native CLR hosting, which this stand-in does not call");

    /// <summary>The interface that opens a runtime found in a target (a dump) as a debuggee process.</summary>
    public static ICLRDebugging CreateClrDebugging() =>
      throw new PlatformNotSupportedException("The CLR debugging interface comes from the native CLR hosting, which this stand-in does not call");
  }
}
