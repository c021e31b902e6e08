// Stand-in for the CLR debugging API interface ICorDebugEval2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugEval2
  {
    int NewParameterizedArray(ICorDebugType elementType, uint rank, uint dimensions, uint lowBounds);
    int NewStringWithLength(string @string, uint length);
  }
}
