// Stand-in for the CLR debugging API structure COR_HEAPINFO.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_HEAPINFO
  {
    /// <summary>A Win32 BOOL: whether the GC's structures may be walked now.</summary>
    public int areGCStructuresValid;
  }
}
