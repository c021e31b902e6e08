// Stand-in for the CLR debugging API interface ICorDebugHeapValue2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHeapValue2
  {
    int CreateHandle(CorDebugHandleType type, out ICorDebugHandleValue handle);
  }
}
