// Stand-in for the CLR debugging API structure COR_FIELD.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_FIELD
  {
    public int token;
    public uint offset;
    public COR_TYPEID id;
    public CorElementType fieldType;
  }
}
