// Stand-in for the CLR debugging API interface ICorDebugAppDomain: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomain
  {
    int GetID(out uint id);
    int GetName(uint cchName, out uint pcchName, char[] szName);
    int EnumerateAssemblies(out ICorDebugAssemblyEnum assemblies);
  }
}
