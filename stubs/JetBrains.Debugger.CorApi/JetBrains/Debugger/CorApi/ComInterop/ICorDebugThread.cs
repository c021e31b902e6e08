// Stand-in for the CLR debugging API interface ICorDebugThread: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread
  {
    int GetID(out uint threadId);
    int EnumerateChains(out ICorDebugChainEnum chains);
    int GetDebugState(out CorDebugThreadState state);
    int GetUserState(out CorDebugUserState state);
    int CreateStepper(out ICorDebugStepper stepper);
    int GetActiveFrame(out ICorDebugFrame frame);
    int SetDebugState(CorDebugThreadState state);
    int GetProcess(out ICorDebugProcess process);
    int CreateEval(out ICorDebugEval eval);
    int GetCurrentException(out ICorDebugValue exception);
    int GetObject(out ICorDebugValue threadObject);

    /// <summary>The binding's interface query: this thread as <typeparamref name="T"/>, or null when it does not implement it.</summary>
    T QueryInterfaceOrNull<T>() where T : class => this as T;
    int GetAppDomain(out ICorDebugAppDomain appDomain);
  }
}
