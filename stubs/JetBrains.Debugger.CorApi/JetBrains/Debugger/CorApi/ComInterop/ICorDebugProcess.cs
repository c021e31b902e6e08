// Stand-in for the CLR debugging API interface ICorDebugProcess: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess
  {
    int HasQueuedCallbacks(ICorDebugThread thread, out int queued);
  }
}
