// Stand-in for the CLR debugging API interface ICorDebugClass2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugClass2
  {
    int GetParameterizedType(CorElementType elementType, uint typeArgumentsCount, ICorDebugType[] typeArguments, out ICorDebugType type);
  }
}
