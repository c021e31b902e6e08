// Stand-in for the CLR debugging API interface ICLRDebugging (opens a runtime in a target as a debuggee process): called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICLRDebugging
  {
    int OpenVirtualProcess(ulong moduleBaseAddress, ICorDebugDataTarget dataTarget, ICLRDebuggingLibraryProvider libraryProvider,
      System.Version maxDebuggerSupportedVersion, out ICorDebugProcess process, out System.Version version);
  }
}
