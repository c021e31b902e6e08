// Stand-in for the CLR debugging API interface ICorDebugFrame: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFrame
  {
    int GetFunction(out ICorDebugFunction function);
    int GetFunctionToken(out uint token);
    int GetCallee(out ICorDebugFrame frame);
    int GetCaller(out ICorDebugFrame frame);
  }
}
