// Stand-in for the CLR debugging API enumeration CorDebugUserState: the members the engine names, as flags.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  [System.Flags]
  public enum CorDebugUserState
  {
    USER_STOP_REQUESTED = 0x1,
    USER_SUSPEND_REQUESTED = 0x2,
    USER_BACKGROUND = 0x4,
    USER_UNSTARTED = 0x8,
    USER_STOPPED = 0x10,
    USER_WAIT_SLEEP_JOIN = 0x20,
    USER_SUSPENDED = 0x40,
    USER_THREADPOOL = 0x100,
  }
}
