// Stand-in for the CLR debugging API interface ICorDebugBreakpoint: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugBreakpoint
  {
    int Activate(bool active);

    int IsActive(out int active);
  }
}
