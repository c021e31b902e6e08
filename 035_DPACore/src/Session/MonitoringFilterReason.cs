/*
 * Lists three reasons a process can be filtered out of monitoring: child process, no run
 * monitoring or no debug monitoring.
 */
namespace DPA.Core.Session
{
  public enum MonitoringFilterReason
  {
    ChildProcess,
    NoRunMonitoring,
    NoDebugMonitoring
  }
}
