// Stand-in for the CLR debugging API structure COR_DEBUG_STEP_RANGE.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_DEBUG_STEP_RANGE
  {
    public uint startOffset;
    public uint endOffset;
  }
}
