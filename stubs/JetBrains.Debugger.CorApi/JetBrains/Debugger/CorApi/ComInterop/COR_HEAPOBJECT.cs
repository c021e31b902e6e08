// Stand-in for the CLR debugging API structure COR_HEAPOBJECT.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_HEAPOBJECT
  {
  }
}
