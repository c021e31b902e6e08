// Stand-in for the CLR debugging API interface ICorDebugThread4: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread4
  {
    int GetBlockingObjects(out ICorDebugBlockingObjectEnum blockingObjects);
    int GetCurrentCustomDebuggerNotification(out ICorDebugValue notification);
  }
}
