// Stand-in for the CLR debugging API interface ICorDebugThread3: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread3
  {
    int CreateStackWalk(out ICorDebugStackWalk stackWalk);
  }
}
