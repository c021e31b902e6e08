// Stand-in for the CLR debugging API structure COR_HEAPINFO.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_HEAPINFO
  {
  }
}
