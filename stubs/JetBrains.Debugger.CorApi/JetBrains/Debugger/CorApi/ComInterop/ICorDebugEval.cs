// Stand-in for the CLR debugging API interface ICorDebugEval: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugEval
  {
    int CreateValue(CorElementType elementType, ICorDebugClass elementClass, out ICorDebugValue value);
  }
}
