/*
 * Lists the reasons a DPA run can be cancelled.
 */
namespace DPA.Core.Session
{
  public enum DpaCancelReason
  {
    DpaDisabled,
    Mono,
    NoVsRunConfigurationFound,
    DpaMode,
    RdCallFault,
    UserHasCancelled,
    Broken,
  }
}
