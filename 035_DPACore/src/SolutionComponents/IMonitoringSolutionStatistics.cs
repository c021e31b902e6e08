/*
 * Creates a new per-session statistics recorder, returned as an IMonitoringSessionStatistics.
 */
namespace DPA.Core.SolutionComponents
{
  public interface IMonitoringSolutionStatistics
  {
    IMonitoringSessionStatistics CreateNewSession();
  }
}
