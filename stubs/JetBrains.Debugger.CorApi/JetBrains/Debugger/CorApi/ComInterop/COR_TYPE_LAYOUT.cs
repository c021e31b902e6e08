// Stand-in for the CLR debugging API structure COR_TYPE_LAYOUT.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_TYPE_LAYOUT
  {
    public COR_TYPEID parentID;
    public uint numFields;
    public uint boxOffset;
    public CorElementType type;
  }
}
