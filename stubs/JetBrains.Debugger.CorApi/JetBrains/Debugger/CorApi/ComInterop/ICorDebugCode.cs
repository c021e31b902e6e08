// Stand-in for the CLR debugging API interface ICorDebugCode: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugCode
  {
    int GetSize(out uint size);
    int CreateBreakpoint(uint offset, out ICorDebugFunctionBreakpoint breakpoint);
  }
}
