/*
 * Detects SQL commands that run at least as long as a configured threshold and records them as
 * duration issues. Executing commands are kept by command id until their executed event arrives. A
 * timer tick opens an issue for a command that is still running once it passes the threshold. The
 * executed event then either closes that open issue or, if none was opened, adds a complete issue
 * with start and end times.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Session;
using DPA.Core.Settings;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services.EventHandlers
{
  [UsedImplicitly]
  public class SqlCommandDurationEventHandler
  {
    public SqlCommandDurationEventHandler(Lifetime lifetime, IDataEventsProvider dataEventsProvider, IMonitoringSharedSettings settings,
      TimerService timer, ClrSessionTickCalculator sessionTickCalculator, IMonitoringSessionDataContainer sessionDataContainer)
    {
      mySessionTickCalculator = sessionTickCalculator;
      mySessionDataContainer = sessionDataContainer;
      // The threshold is read once here, so later changes to the setting have no effect on this
      // instance.
      myThreshold = settings.SqlCommandDurationInspectionThreshold.Value;

      dataEventsProvider.OnCommandExecuting.AdviseWithTimestamp(lifetime, OnCommandExecuting);
      dataEventsProvider.OnCommandExecuted.AdviseWithTimestamp(lifetime, OnCommandExecuted);

      timer.Tick.Advise(lifetime, OnTimer);
    }

    private void OnTimer(ulong tick)
    {
      // Iterates a snapshot of the pending commands. With a 500 ms threshold, a command started at
      // T is reported by the first tick at or after T+500 ms.
      foreach (EventWithTimestamp<EventWithCallstack<CommandExecuting>> executingCommand in myExecutingCommandsMap.Values.ToArray())
      {
        IssueKey issueKey = new(executingCommand.Event.CallTreeIndex, executingCommand.Event.Event.CommandText);

        TimeSpan duration = mySessionTickCalculator.ToTimeSpan(tick - executingCommand.Timestamp);
        // An issue is opened only once per key. Later ticks find it in the map and skip it, even
        // though the command is still running.
        if (!myIssuesMap.TryGetValue(issueKey, out Issue issue) && duration >= myThreshold)
        {
          issue = mySessionDataContainer.StartIssue(MonitoringDataKind.SqlCommandDuration,
            mySessionTickCalculator.ToDateTime(executingCommand.Timestamp), issueKey);
          ourLogger.Trace($@"OnTimer {issue.Id} {executingCommand.Timestamp} {executingCommand.Event.Event.CommandId} {executingCommand.Event.CallTreeIndex}");

          myIssuesMap.Add(issueKey, issue);
        }
      }
    }

    private void OnCommandExecuting(EventWithTimestamp<EventWithCallstack<CommandExecuting>> commandExecuting)
    {
      ourLogger.Trace($@"CommandExecuting {commandExecuting.Timestamp} {commandExecuting.Event.Event.CommandId} {commandExecuting.Event.CallTreeIndex}");

      // A repeated executing event with the same command id replaces the earlier start, so
      // duration is measured from the latest one.
      myExecutingCommandsMap[commandExecuting.Event.Event.CommandId] = commandExecuting;
    }

    private void OnCommandExecuted(EventWithTimestamp<CommandExecuted> executed)
    {
      ourLogger.Trace($@"CommandExecuted {executed.Timestamp} {executed.Event.CommandId}");

      // An executed event without a matching start is logged and ignored, so no issue is recorded
      // for it.
      if (!myExecutingCommandsMap.Remove(executed.Event.CommandId, out var executingCommand))
      {
        ourLogger.Warn($@"no executoin for {executed.Event.CommandId}");
        return;
      }

      if (mySessionTickCalculator.ToTimeSpan(executed.Timestamp - executingCommand.Timestamp) >= myThreshold)
      {
        IssueKey issueKey = new(executingCommand.Event.CallTreeIndex, executingCommand.Event.Event.CommandText);
        // No open issue means no tick saw the command pass the threshold. The whole issue is then
        // added at once: a command finishing at T+700 ms before any such tick gets start T and end
        // T+700 ms.
        if (!myIssuesMap.Remove(issueKey, out Issue issue))

          mySessionDataContainer.AddIssue(MonitoringDataKind.SqlCommandDuration,
            mySessionTickCalculator.ToDateTime(executingCommand.Timestamp),
            mySessionTickCalculator.ToDateTime(executed.Timestamp),
            issueKey);
        else
          mySessionDataContainer.StopIssue(issue, mySessionTickCalculator.ToDateTime(executed.Timestamp));
      }
    }

    /// <summary>
    /// Commands with the same text from the same call-tree position share one key. Whichever
    /// finishes first over the threshold closes their shared open issue.
    /// </summary>
    private readonly record struct IssueKey(int CallTreeIndex, string CommandText);

    private readonly ClrSessionTickCalculator mySessionTickCalculator;
    private readonly IMonitoringSessionDataContainer mySessionDataContainer;
    private readonly Dictionary<Guid, EventWithTimestamp<EventWithCallstack<CommandExecuting>>> myExecutingCommandsMap = [];
    private readonly Dictionary<IssueKey, Issue> myIssuesMap = [];
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlCommandDurationEventHandler>();

    private readonly TimeSpan myThreshold;
  }
}
