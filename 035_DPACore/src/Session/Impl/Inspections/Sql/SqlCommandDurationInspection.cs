/*
 * Collects SQL command execution times over a session and, when streaming finishes, reports one
 * SqlCommandDuration suspicion for each command text and call-tree node whose stack has a user
 * frame. Each CommandExecuted event is matched through the executing-command cache to its
 * executing record. That record supplies the command text, the call-tree index and the start
 * timestamp. Durations are kept per command text and then per call-tree index as a maximum, a
 * total, a count and a count over the threshold. A debugger break discards everything gathered and
 * stops further aggregation.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Storage;

namespace DPA.Core.Session.Impl.Inspections.Sql
{
  [UsedImplicitly]
  public class SqlCommandDurationInspection : IInspection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlCommandDurationInspection>();

    private readonly SessionId mySessionId;

    [NotNull] private readonly IExecutingCommandCache myExecutingCommandCache;
    [NotNull] private readonly ICallTree myCallTree;
    /// <summary>
    /// Counts every aggregate examined at the end, including those dropped for lacking a user
    /// frame; it is used only in the summary log.
    /// </summary>
    private int myTotalSuspicionDuration;
    private int myTotalSuspicionWithUserFrameDuration;
    /// <summary>
    /// Keyed by command text, so identical SQL run from different call sites shares one entry and
    /// is split by call-tree index inside it.
    /// </summary>
    [NotNull] private readonly Dictionary<string, CommandStatistics> myCommandStatisticsMap = new();
    /// <summary>
    /// A command is over the threshold only when its duration is strictly greater than this value.
    /// </summary>
    private readonly TimeSpan myThreshold;
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    /// <summary>
    /// Starts as Processing and is set to Ready by FinalizeInspection after all suspicions have
    /// fired.
    /// </summary>
    [NotNull] private readonly ViewableProperty<ProcessingState> myProcessingState =
      new(DPA.Core.Processing.ProcessingState.Processing);

    /// <summary>
    /// Set by a debugger break and never cleared, so every later command event is ignored for the
    /// rest of the session.
    /// </summary>
    private bool myDisableProcessing;
    /// <summary>
    /// Timer ticks per second, taken from SessionStarted; GetDuration divides by it, so it must be
    /// non-zero before a command without its own duration arrives.
    /// </summary>
    private ulong myTimerResolution;

    public SqlCommandDurationInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider,
      SessionId sessionId, [NotNull] IExecutingCommandCache executingCommandCache, [NotNull] ICallTree callTree, [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold)
    {
      if (dataEventsProvider is null)
        throw new ArgumentNullException(nameof(dataEventsProvider));

      mySessionId = sessionId;
      // The configured threshold for this issue type is read as a count of TimeSpan ticks.
      myThreshold = TimeSpan.FromTicks(inspectingRelevanceThreshold.GetThresholds()[IssueType.SqlCommandDuration]);
      myExecutingCommandCache =
        executingCommandCache ?? throw new ArgumentNullException(nameof(executingCommandCache));
      myCallTree = callTree ?? throw new ArgumentNullException(nameof(callTree));

      dataEventsProvider.SessionStarted.Advise(lifetime, sessionStarted
        =>
      {
        myTimerResolution = sessionStarted.TimerResolution;
      });

      dataEventsProvider.OnCommandExecuted.AdviseWithTimestamp(lifetime, OnCommandExecuted);

      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
      dataEventsProvider.OnDebuggerBreak.Advise(lifetime, OnDebuggerBreak);
    }

    /// <summary>
    /// Drops all statistics gathered so far and turns off aggregation; FinalizeInspection then has
    /// nothing to report but still marks the inspection Ready.
    /// </summary>
    private void OnDebuggerBreak(DebuggerBreak obj)
    {
      myCommandStatisticsMap.Clear();
      myDisableProcessing = true;
    }

    /// <summary>
    /// Walks every command text and every call-tree node under it, passes each aggregate to
    /// ProceedSuspicion, then logs the totals and publishes Ready.
    /// </summary>
    private void FinalizeInspection(Unit a)
    {
      foreach (var type in myCommandStatisticsMap.Values)
      {
        foreach (var (callTreeIndex, durations) in type.ByNodeStatistics)
        {
          ProceedSuspicion(type, callTreeIndex, durations);
        }
      }

      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames", mySessionId,
        myTotalSuspicionDuration, myTotalSuspicionWithUserFrameDuration);

      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    /// <summary>
    /// Aggregates whose resolved stack has no user frame are counted and discarded; the rest become
    /// a suspicion that carries the command text, the duration figures and the threshold used.
    /// </summary>
    private void ProceedSuspicion(CommandStatistics type, int callTreeIndex, Durations durations)
    {
      myTotalSuspicionDuration++;
      var stackTrace = myCallTree.ResolveStackTrace(callTreeIndex);
      if (stackTrace.HasUserFrame)
      {
        myTotalSuspicionWithUserFrameDuration++;
      }
      else
      {
        return;
      }

      var suspicion = new Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload>(
        IssueType.SqlCommandDuration, stackTrace,
        new SqlCommandTextIssuePayload(type.CommandText),
        new DurationOccurrencePayload(durations.MaxDuration, durations.TotalDuration, durations.TotalCount, durations.CountOverThreshold, myThreshold));

      OnSuspicion.Fire(suspicion);
    }

    /// <summary>
    /// Converts a timer-tick interval into a TimeSpan, for example a resolution of 1,000,000 and a
    /// span of 2,500 timer ticks give 2,500 × 10,000,000 / 1,000,000 = 25,000 TimeSpan ticks, which
    /// is 2.5 ms. The arithmetic is unsigned, so endTick must not be less than startTick.
    /// </summary>
    private TimeSpan GetDuration(ulong startTick, ulong endTick)
    {
      return TimeSpan.FromTicks((long)((endTick - startTick) * TimeSpan.TicksPerSecond / myTimerResolution));
    }

    private void OnCommandExecuted(EventWithTimestamp<CommandExecuted> commandExecuted)
    {
      if (myDisableProcessing)
      {
        return;
      }

      // Only the executing record links this completion to a command text and call site, so a
      // completion with no cached record is logged and skipped.
      if (!myExecutingCommandCache.TryGet(commandExecuted.Event.CommandId, out var commandExecuting))
      {
        ourLogger.Verbose("Command with id: {0} not found", commandExecuted.Event.CommandId);
        return;
      }

      if (!myCommandStatisticsMap.TryGetValue(commandExecuting.Event.Event.CommandText, out var commandStatistics))
      {
        commandStatistics = new CommandStatistics
        {
          CommandText = commandExecuting.Event.Event.CommandText
        };
        myCommandStatisticsMap.Add(commandExecuting.Event.Event.CommandText, commandStatistics);
      }

      // A duration carried by the event takes precedence; the timestamps are used only when that
      // duration is null.
      var duration = commandExecuted.Event.Duration ?? GetDuration(commandExecuting.Timestamp, commandExecuted.Timestamp);
      commandStatistics.AddExecuted(commandExecuting.Event.CallTreeIndex, duration, duration > myThreshold);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;

    private struct Durations
    {
      public TimeSpan MaxDuration;
      public TimeSpan TotalDuration;
      public int TotalCount;
      public int CountOverThreshold;

      public Durations(TimeSpan duration, bool overThreshold)
      {
        MaxDuration = duration;
        TotalDuration = duration;
        TotalCount = 1;
        CountOverThreshold = overThreshold ? 1 : 0;
      }

      /// <summary>
      /// Returns a new value, so the caller must store it back into the dictionary. For example, a
      /// max of 40 ms and a total of 60 ms over 2 runs, followed by a 30 ms run, give a max of 40
      /// ms, a total of 90 ms and a count of 3.
      /// </summary>
      public Durations Update(TimeSpan duration, bool overThreshold)
      {
        return new Durations
        {
          MaxDuration = MaxDuration > duration ? MaxDuration : duration,
          TotalDuration = TotalDuration + duration,
          TotalCount = TotalCount + 1,
          CountOverThreshold = CountOverThreshold + (overThreshold ? 1 : 0)
        };
      }
    }

    private class CommandStatistics
    {
      public string CommandText;

      /// <summary>
      /// Seeds the node's aggregate on its first execution and otherwise replaces it with the
      /// updated copy.
      /// </summary>
      public void AddExecuted(int callTreeIndex, TimeSpan duration, bool overThreshold)
      {
        if (!ByNodeStatistics.TryGetValue(callTreeIndex, out var value))
        {
          ByNodeStatistics.Add(callTreeIndex, new Durations(duration, overThreshold));
          return;
        }

        ByNodeStatistics[callTreeIndex] = value.Update(duration, overThreshold);
      }

      public readonly Dictionary<int, Durations> ByNodeStatistics = new();
    }
  }
}
