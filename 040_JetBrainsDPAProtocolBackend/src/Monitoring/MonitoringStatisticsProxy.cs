/*
 * Forwards monitoring usage statistics to MonitoringProtocolStatistics. MonitoringStatisticsProxy
 * hands out one MonitoringSessionStatisticsProxy per session, each with its own numeric session
 * id. Every session method then fires the same-named signal on the shared statistics object,
 * carrying that id, paired with the method's argument as a tuple when there is one. No method
 * keeps state beyond the id and the shared statistics reference.
 */
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.Monitoring
{
    public class MonitoringSessionStatisticsProxy : IMonitoringSessionStatistics
    {
        private static readonly ILogger ourLogger = Logger.GetLogger<MonitoringSessionStatisticsProxy>();
        /// <summary>
        /// Shared with every other session created by the same MonitoringStatisticsProxy, so only
        /// the id tells the sessions' events apart.
        /// </summary>
        private readonly MonitoringProtocolStatistics myProtocolStatistics;
        private readonly StatisticsSessionId myId;

        public MonitoringSessionStatisticsProxy(MonitoringProtocolStatistics statistics, StatisticsSessionId id)
        {
            myProtocolStatistics = statistics;
            myId = id;
        }

        public void OnSessionStarted(bool native)
        {
            // In every tuple the id comes first and the argument second, for example (1000000,
            // true) for the first session started with native set to true.
            myProtocolStatistics.OnSessionStarted.Fire((myId, native));
        }

        public void OnMemorySnapshot()
        {
            myProtocolStatistics.OnMemorySnapshot.Fire(myId);
        }

        public void OnStartProfiling(MonitoringStartProfilingType type)
        {
            myProtocolStatistics.OnStartProfiling.Fire((myId, type));
        }

        public void OnGetCallStacks()
        {
            myProtocolStatistics.OnGetCallStacks.Fire(myId);
        }

        public void ReportIssuesCounts(MonitoringIssuesCounts monitoringIssuesCounts)
        {
            myProtocolStatistics.ReportIssuesCounts.Fire((myId, monitoringIssuesCounts));
        }

        public void OnIssueSelected(MonitoringIssueKind kind)
        {
            myProtocolStatistics.OnIssueSelected.Fire((myId, kind));
        }

        public void OnIssueDefaultAction(MonitoringIssueKind kind)
        {
            myProtocolStatistics.OnIssueDefaultAction.Fire((myId, kind));
        }

        public void OnSelectRangeForIssue(MonitoringIssueKind kind)
        {
            myProtocolStatistics.OnSelectRangeForIssue.Fire((myId, kind));
        }

        public void OnShowDataForIssueRange(MonitoringIssueKind kind)
        {
            myProtocolStatistics.OnShowDataForIssueRange.Fire((myId, kind));
        }

        public void OnShowAllData()
        {
            myProtocolStatistics.OnShowAllData.Fire(myId);
        }

        public void OnRangeManuallySelected()
        {
            myProtocolStatistics.OnRangeManuallySelected.Fire(myId);
        }

        public void OnShowDataForManualRange()
        {
            myProtocolStatistics.OnShowDataForManualRange.Fire(myId);
        }

        public void OnClearRange()
        {
            myProtocolStatistics.OnClearRange.Fire(myId);
        }

        public void OnMoveToEnd()
        {
            myProtocolStatistics.OnMoveToEnd.Fire(myId);
        }

        public void OnPaywallShown()
        {
            myProtocolStatistics.OnPaywallShown.Fire(myId);
        }

        public void OnPaywallRejected()
        {
            myProtocolStatistics.OnPaywallRejected.Fire(myId);
        }

        public void OnPaywallStartTrial()
        {
            myProtocolStatistics.OnPaywallStartTrial.Fire(myId);
        }

        public void OnPaywallBuy()
        {
            myProtocolStatistics.OnPaywallBuy.Fire(myId);
        }

        /// <summary>
        /// The id this session was built with; it cannot change because myId is readonly.
        /// </summary>
        public StatisticsSessionId Id => myId;
    }

    [UsedImplicitly]
    public class MonitoringStatisticsProxy : IMonitoringSolutionStatistics
    {
        private readonly MonitoringProtocolStatistics myProtocolStatistics;
        /// <summary>
        /// Next id to hand out; it rises by one for each session created.
        /// </summary>
        private int myLastActivityId;

        public MonitoringStatisticsProxy(MonitoringProtocolStatistics statistics)
        {
            myProtocolStatistics = statistics;
            // Numbering starts at 1000000: the first session gets 1000000, the second 1000001, and
            // so on.
            myLastActivityId = 1000000;
        }

        private StatisticsSessionId GetNewSessionId()
        {
            // Post-increment returns the current value and then advances the counter, so the id
            // returned is the value before the step.
            return new StatisticsSessionId(myLastActivityId++);
        }

        public IMonitoringSessionStatistics CreateNewSession()
        {
            // Each call builds a new session proxy around the same shared statistics object and a
            // fresh id, while earlier sessions stay usable and keep their own ids.
            return new MonitoringSessionStatisticsProxy(myProtocolStatistics, GetNewSessionId());
        }
    }
}
