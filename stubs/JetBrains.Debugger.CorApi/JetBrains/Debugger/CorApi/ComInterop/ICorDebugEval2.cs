// Stand-in for the CLR debugging API interface ICorDebugEval2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugEval2
  {
  }
}
