// Stand-in for the CLR debugging API interface ICorDebugHeapValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHeapValue : ICorDebugValue
  {
    int IsValid(out int valid);
  }
}
