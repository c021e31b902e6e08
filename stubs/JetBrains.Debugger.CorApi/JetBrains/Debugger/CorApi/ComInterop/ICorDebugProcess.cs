// Stand-in for the CLR debugging API interface ICorDebugProcess: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  /// <summary>
  /// Declares the controller calls (Stop, Continue, Terminate and others) itself, unlike the CLR's
  /// ICorDebugProcess, which inherits them from ICorDebugController.
  /// </summary>
  public interface ICorDebugProcess
  {
    int HasQueuedCallbacks(ICorDebugThread thread, out int queued);
    int ReadMemory(ulong address, uint size, byte[] buffer, out System.IntPtr read);
    int ReadMemory(ulong address, uint size, System.IntPtr buffer, out System.IntPtr read);
    int WriteMemory(ulong address, uint size, byte[] buffer, out System.IntPtr written);
    int Stop(uint timeout);
    int Continue(int isOutOfBand);
    int IsRunning(out int running);
    int SetAllThreadsDebugState(CorDebugThreadState state, ICorDebugThread exceptThisThread);
    int EnumerateThreads(out ICorDebugThreadEnum threads);
    int EnableLogMessages(int onOff);
    int Terminate(uint exitCode);
    int GetID(out uint id);
    int EnumerateAppDomains(out ICorDebugAppDomainEnum appDomains);
  }
}
