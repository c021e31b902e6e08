// Stand-in for the CLR debugging API structure COR_FIELD.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_FIELD
  {
  }
}
