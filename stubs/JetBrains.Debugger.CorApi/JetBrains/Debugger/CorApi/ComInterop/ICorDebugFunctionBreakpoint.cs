// Stand-in for the CLR debugging API interface ICorDebugFunctionBreakpoint: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunctionBreakpoint : ICorDebugBreakpoint
  {
  }
}
