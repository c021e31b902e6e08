// Stand-in for the CLR debugging API structure COR_HEAPOBJECT: an object on the GC heap.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_HEAPOBJECT
  {
    public ulong address;
    public ulong size;
    public COR_TYPEID type;
  }
}
