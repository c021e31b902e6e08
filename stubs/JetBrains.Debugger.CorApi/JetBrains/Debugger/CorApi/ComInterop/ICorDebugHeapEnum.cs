// Stand-in for the CLR debugging API interface ICorDebugHeapEnum: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHeapEnum
  {
    int Next(uint count, COR_HEAPOBJECT[] objects, out uint fetched);
  }
}
