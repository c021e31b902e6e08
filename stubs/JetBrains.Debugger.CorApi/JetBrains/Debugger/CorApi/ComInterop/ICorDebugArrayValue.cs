// Stand-in for the CLR debugging API interface ICorDebugArrayValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugArrayValue : ICorDebugValue
  {
    int GetRank(out uint rank);
    int GetDimensions(uint cdim, uint[] dims);
    int GetBaseIndicies(uint cdim, uint[] indicies);
    int GetElement(uint cdim, uint[] indices, out ICorDebugValue value);
  }
}
