/*
 * The explicit values 0 to 2 pin the numeric codes, so reordering the members keeps them stable.
 */
namespace DPA.Core.Session
{
  public enum DpaFilterReason
  {
    MonitoringOnly = 0,

    ProcessFilter = 1,

    ProcessingScopeFailure = 2,
  }
}
