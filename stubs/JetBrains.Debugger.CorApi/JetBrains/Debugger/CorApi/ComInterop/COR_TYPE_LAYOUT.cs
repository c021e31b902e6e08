// Stand-in for the CLR debugging API structure COR_TYPE_LAYOUT.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_TYPE_LAYOUT
  {
  }
}
