// Stand-in for the CLR debugging API interface ICorDebugFunction: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunction
  {
    int GetToken(out uint token);
    int GetModule(out ICorDebugModule module);
    int GetClass(out ICorDebugClass corClass);
    int GetILCode(out ICorDebugCode code);
    int GetCurrentVersionNumber(out uint version);
    int CreateBreakpoint(out ICorDebugFunctionBreakpoint breakpoint);
  }
}
