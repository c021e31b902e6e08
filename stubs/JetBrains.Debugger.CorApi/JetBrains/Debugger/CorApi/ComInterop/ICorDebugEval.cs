// Stand-in for the CLR debugging API interface ICorDebugEval: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugEval
  {
    int CreateValue(CorElementType elementType, ICorDebugClass elementClass, out ICorDebugValue value);
    int NewString(string @string);
    /// <summary>
    /// Dimensions and lowBounds are single values here, whereas the native method takes arrays with
    /// one entry per rank.
    /// </summary>
    int NewArray(CorElementType elementType, ICorDebugClass elementClass, uint rank, uint dimensions, uint lowBounds);
    int NewParameterizedObject(ICorDebugFunction constructor, ICorDebugType[] typeArgs, ICorDebugValue[] args);
    int NewParameterizedObjectNoConstructor(ICorDebugClass @class, ICorDebugType[] typeArgs);
    int CallParameterizedFunction(ICorDebugFunction function, ICorDebugType[] typeArgs, ICorDebugValue[] args);
    int GetResult(out ICorDebugValue result);
    int Abort();
  }
}
