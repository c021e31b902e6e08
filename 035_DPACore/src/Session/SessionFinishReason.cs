/*
 * Enumerates why a session finished. Unknown is the first member, so it is this enum's default
 * value.
 */
namespace DPA.Core.Session
{
  public enum SessionFinishReason
  {
    Unknown,
    Lifetime,
    DpaMode,
    Profiler,
    NothingToCollect,
    Redirect,
    NoCollector,
    VsConfigurationNotFound,
    ProcessNotStarted,
    DebuggerDispatch,
    RdCallFault,
    EnvironmentError
  }
}
