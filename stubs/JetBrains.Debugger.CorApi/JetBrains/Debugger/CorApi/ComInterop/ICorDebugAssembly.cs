// Stand-in for the CLR debugging API interface ICorDebugAssembly: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAssembly
  {
    int GetAppDomain(out ICorDebugAppDomain appDomain);

    /// <summary>The assembly's application domain; throws when the API fails.</summary>
    ICorDebugAppDomain GetAppDomain()
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetAppDomain(out var appDomain));
      return appDomain;
    }
  }
}
