// Stand-in for the CLR debugging API enumeration CorDebugUserState: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugUserState
  {
    USER_BACKGROUND,
    USER_STOPPED,
    USER_STOP_REQUESTED,
    USER_SUSPENDED,
    USER_SUSPEND_REQUESTED,
    USER_UNSTARTED,
    USER_WAIT_SLEEP_JOIN,
  }
}
