// Stand-in for the CLR debugging API interface ICorDebugEval: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugEval
  {
  }
}
