using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugAssemblyEx
  {
    /// <summary>The assembly's application domain; throws when the API cannot give it.</summary>
    public static ICorDebugAppDomain GetAppDomain(this ICorDebugAssembly assembly)
    {
      assembly.GetAppDomain(out var appDomain).AssertSucceeded("assembly.GetAppDomain()");
      return appDomain;
    }
  }
}
