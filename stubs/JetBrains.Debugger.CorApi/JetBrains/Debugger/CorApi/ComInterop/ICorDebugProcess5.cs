// Stand-in for the CLR debugging API interface ICorDebugProcess5: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess5
  {
    int GetGCHeapInformation(out COR_HEAPINFO heapInfo);
    int EnumerateHeap(out ICorDebugHeapEnum heapEnum);
    int GetTypeForTypeID(COR_TYPEID typeId, out ICorDebugType type);
  }
}
