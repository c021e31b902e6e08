// Stand-in for the CLR debugging API interface ICorDebugBoxValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugBoxValue : ICorDebugValue
  {
    int GetObject(out ICorDebugObjectValue value);
  }
}
