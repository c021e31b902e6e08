// Stand-in for the CLR debugging API interface ICorDebugModule: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModule
  {
    int GetName(uint cchName, out uint pcchName, char[] szName);
    int GetToken(out uint token);
    int GetBaseAddress(out ulong address);
    int GetClassFromToken(uint typeDef, out ICorDebugClass corClass);
    int GetAssembly(out ICorDebugAssembly assembly);
    int GetMetaDataInterface(ref System.Guid riid, out object metadata);
    int GetFunctionFromToken(uint methodDef, out ICorDebugFunction function);
  }
}
