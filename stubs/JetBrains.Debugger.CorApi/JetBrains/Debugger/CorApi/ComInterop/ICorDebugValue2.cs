// Stand-in for the CLR debugging API interface ICorDebugValue2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValue2
  {
    int GetExactType(out ICorDebugType type);
  }
}
