// Stand-in for the CLR debugging API interface ICorDebugType: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugType
  {
    int GetType(out CorElementType type);
    int GetClass(out ICorDebugClass corClass);
    int GetFirstTypeParameter(out ICorDebugType type);
    int EnumerateTypeParameters(out ICorDebugTypeEnum types);
    int GetRank(out uint rank);
    int GetBase(out ICorDebugType type);
    int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value);
  }
}
