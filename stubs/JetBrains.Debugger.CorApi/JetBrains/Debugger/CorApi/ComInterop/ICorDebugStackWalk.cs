// Stand-in for the CLR debugging API interface ICorDebugStackWalk: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStackWalk
  {
    int GetFrame(out ICorDebugFrame frame);
    int Next();
  }
}
