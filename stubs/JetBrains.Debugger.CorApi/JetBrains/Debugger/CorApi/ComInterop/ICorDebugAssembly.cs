// Stand-in for the CLR debugging API interface ICorDebugAssembly: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAssembly
  {
    int GetAppDomain(out ICorDebugAppDomain appDomain);
    int GetName(uint cchName, out uint pcchName, char[] szName);
    int EnumerateModules(out ICorDebugModuleEnum modules);
  }
}
