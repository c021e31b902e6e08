// Stand-in for the CLR debugging API structure COR_ARRAY_LAYOUT.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_ARRAY_LAYOUT
  {
    public COR_TYPEID componentID;
    public CorElementType componentType;
    public uint firstElementOffset;
    public uint elementSize;
    public uint countOffset;
  }
}
