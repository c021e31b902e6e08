// Stand-in for the CLR debugging API structure COR_TYPEID.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_TYPEID
  {
    public ulong token1;
    public ulong token2;
  }
}
