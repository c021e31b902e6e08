/*
 * Creates monitoring session statistics objects, each with its own id counting up from 1, and all
 * sharing one usage collector.
 */
using DPA.Core.ShellComponents;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents;

public record struct MonitoringIssuesCounts(int PerformanceHotspot, int UiFreeze, int GcPressure);


[SolutionComponent(InstantiationEx.LegacyDefault)]
public class MonitoringSolutionStatistics : IMonitoringSolutionStatistics
{
  public MonitoringSolutionStatistics(IMonitoringUsagesCollector collector)
  {
    myCollector = collector;
    myLastActivityId = 1;
  }

  public IMonitoringSessionStatistics CreateNewSession()
  {
    // The post-increment gives the first session id 1 and the second id 2.
    return new MonitoringSessionStatistics(myCollector, new StatisticsSessionId(myLastActivityId++));
  }
  
  private IMonitoringUsagesCollector myCollector;
  private int myLastActivityId;
}
