// Stand-in for the CLR debugging API interface ICorDebugThread: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread
  {
  }
}
