using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Microsoft.Diagnostics.Runtime;
using Mono.Debugging.Client.StartInfos;

namespace Mono.Debugging.Win32.ClrDebugging
{
  public static class ClrDebuggingUtil
  {
    /// <summary>
    /// The runtime of a dump as a debuggee process: the debugging interface reads the dump's memory and threads, and
    /// loads the runtime's debugging libraries that the locator finds, for the lifetime.
    /// </summary>
    public static ICorDebugProcess OpenVirtualProcess(ClrDebugging clrDebugging, IDataReader dataReader, ClrInfo clrInfo, DumpBinaryLocator locator, Lifetime lifetime) =>
      clrDebugging.OpenVirtualProcess(clrInfo.ModuleInfo.ImageBase, new DumpDataTarget(dataReader), new DumpLibraryProvider(locator, lifetime), clrInfo.Version);
  }
}
