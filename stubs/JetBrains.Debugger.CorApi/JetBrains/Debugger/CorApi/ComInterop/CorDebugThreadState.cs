// Stand-in for the CLR debugging API enumeration CorDebugThreadState: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugThreadState
  {
    THREAD_RUN,
    THREAD_SUSPEND,
  }
}
