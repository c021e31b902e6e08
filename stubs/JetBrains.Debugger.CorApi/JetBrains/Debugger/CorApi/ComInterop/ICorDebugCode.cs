// Stand-in for the CLR debugging API interface ICorDebugCode: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugCode
  {
    int GetSize(out uint size);
    int GetAddress(out ulong address);
    int GetCode(uint startOffset, uint endOffset, uint cBufferAlloc, byte[] buffer, out uint fetched);
    int CreateBreakpoint(uint offset, out ICorDebugFunctionBreakpoint breakpoint);
  }
}
