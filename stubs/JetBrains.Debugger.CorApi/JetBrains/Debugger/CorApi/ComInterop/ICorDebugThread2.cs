// Stand-in for the CLR debugging API interface ICorDebugThread2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread2
  {
    int InterceptCurrentException(ICorDebugFrame frame);
  }
}
