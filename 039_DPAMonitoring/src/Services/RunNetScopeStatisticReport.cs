/*
 * When the lifetime terminates, logs the callstack statistics and then reports how many issues of
 * each kind the session data container holds. Issues are counted by kind, and kinds other than
 * GcPressure, UiFreeze and Hotspot are not counted.
 */
using DPA.Core.DataSessionScope;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services;

[UsedImplicitly]
public class RunNetScopeStatisticReport
{
    public RunNetScopeStatisticReport(Lifetime lifetime, IMonitoringSessionDataContainer container, CallstackStatistics statistics)
    {
        // Running at termination means the counts reflect every issue present in the container at
        // that point.
        lifetime.OnTermination(() =>
        {
            statistics.LogData();
            {
                var hotspotCount = 0;
                var gcCount = 0;
                var uiCount = 0;

                // Walks indices from 0 to IssueCount − 1. For example, two GC pressure issues and
                // one hotspot report GcPressure 2, PerformanceHotspot 1 and UiFreeze 0.
                for (var i = 0; i < container.IssueCount; i++)
                {
                    switch (container.GetIssue(i).Kind)
                    {
                        case MonitoringDataKind.GcPressure:
                            gcCount++;
                            break;
                        case MonitoringDataKind.UiFreeze:
                            uiCount++;
                            break;
                        case MonitoringDataKind.Hotspot:
                            hotspotCount++;
                            break;
                    }
                }
                container.SessionStatistics.ReportIssuesCounts(new()
                {
                    PerformanceHotspot = hotspotCount,
                    GcPressure = gcCount,
                    UiFreeze = uiCount
                });
            }
        });
    }
}
