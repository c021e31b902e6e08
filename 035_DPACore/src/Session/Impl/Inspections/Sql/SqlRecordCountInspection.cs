/*
 * Aggregates how many records each SQL command's data reader returned, per command text and
 * call-tree node, and reports them as SqlRecordCount suspicions when streaming finishes. When a
 * data reader is disposed, its command id is matched through the executing-command cache to the
 * command text and call site. The adjusted read count is then folded into a maximum, a total, a
 * command count and a count over the threshold. Nodes whose stack has no user frame are counted
 * but not reported, and the processing state turns Ready after the final pass.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DPA.Core.DataCollector.Dal;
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
  public class SqlRecordCountInspection : IInspection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlRecordCountInspection>();

    private readonly SessionId mySessionId;
    [NotNull] private readonly ICallTree myCallTree;
    [NotNull] private readonly IExecutingCommandCache myExecutingCommandCache;
    /// <summary>
    /// Counts every aggregate examined at the end, including those without a user frame; it is used
    /// only in the summary log.
    /// </summary>
    private int myTotalSuspicionCount;
    private int myTotalSuspicionWithUserFrameCount;
    /// <summary>
    /// Keyed by command text, then by call-tree index inside each entry, so the same SQL from
    /// different call sites is reported separately.
    /// </summary>
    [NotNull] private readonly Dictionary<string, CommandStatistics> myCommandStatisticsMap = new();
    
    /// <summary>
    /// A command is over the threshold only when its record count is strictly greater than this
    /// value.
    /// </summary>
    private readonly long myThreshold;
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    [NotNull] private readonly ViewableProperty<ProcessingState> myProcessingState =
      new(DPA.Core.Processing.ProcessingState.Processing);

    public SqlRecordCountInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider,
      SessionId sessionId, [NotNull] ICallTree callTree, [NotNull] IExecutingCommandCache executingCommandCache, [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold)
    {
      if (dataEventsProvider is null)
        throw new ArgumentNullException(nameof(dataEventsProvider));

      mySessionId = sessionId;
      myThreshold = inspectingRelevanceThreshold.GetThresholds()[IssueType.SqlRecordCount];
      myCallTree = callTree ?? throw new ArgumentNullException(nameof(callTree));
      myExecutingCommandCache =
        executingCommandCache ?? throw new ArgumentNullException(nameof(executingCommandCache));

      dataEventsProvider.OnCommandDataReaderDisposing.Advise(lifetime, OnCommandDataReaderDisposing);
      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    /// <summary>
    /// Walks every command text and every node under it, passes each aggregate to ProceedSuspicion,
    /// then logs the totals and sets the state to Ready.
    /// </summary>
    private void FinalizeInspection(Unit a)
    {
      foreach (var type in myCommandStatisticsMap.Values)
      {
        foreach (var (callTreeIndex, recordCounts) in type.ByNodeStatistics)
        {
          ProceedSuspicion(type, callTreeIndex, recordCounts);
        }
      }

      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames", mySessionId,
        myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);
      
      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    /// <summary>
    /// Drops aggregates whose resolved stack has no user frame; the rest fire a suspicion with the
    /// command text, the record figures and the threshold used.
    /// </summary>
    private void ProceedSuspicion(CommandStatistics type, int callTreeIndex, RecordCounts recordCounts)
    {
      myTotalSuspicionCount++;
      var stackTrace = myCallTree.ResolveStackTrace(callTreeIndex);
      if (stackTrace.HasUserFrame)
      {
        myTotalSuspicionWithUserFrameCount++;
      }
      else
      {
        return;
      }

      var suspicion = new Suspicion<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload>(
        IssueType.SqlRecordCount, stackTrace,
        new SqlCommandTextIssuePayload(type.CommandText),
        new SqlRecordCountOccurrencePayload(recordCounts.MaxRecordCount, recordCounts.TotalRecordCount, recordCounts.TotalCommandCount, recordCounts.CommandCountOverThreshold, myThreshold));

      OnSuspicion.Fire(suspicion);
    }

    /// <summary>
    /// Each disposed reader counts as one command execution for its command text and node.
    /// </summary>
    private void OnCommandDataReaderDisposing(CommandDataReaderDisposing commandDataReaderDisposing)
    {
      // Without the executing record there is no command text or call site, so the event is logged
      // and dropped.
      if (!myExecutingCommandCache.TryGet(commandDataReaderDisposing.CommandId, out var commandExecuting))
      {
        ourLogger.Verbose("Command with id: {0} not found", commandDataReaderDisposing.CommandId);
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

      // Subtracts one from the read count and floors the result at zero, so a ReadCount of 0 or 1
      // gives 0 and a ReadCount of 5 gives 4.
      var recordCount = Math.Max(0L, commandDataReaderDisposing.ReadCount - 1);
      commandStatistics.AddExecuted(commandExecuting.Event.CallTreeIndex, recordCount, recordCount > myThreshold);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;

    /// <summary>
    /// Running aggregate for one command text at one call-tree node, seeded by the constructor with
    /// the first reader.
    /// </summary>
    private struct RecordCounts
    {
      public long MaxRecordCount;
      public long TotalRecordCount;
      public int TotalCommandCount;
      public int CommandCountOverThreshold;

      public RecordCounts(long recordCount, bool overThreshold)
      {
        MaxRecordCount = recordCount;
        TotalRecordCount = recordCount;
        TotalCommandCount = 1;
        CommandCountOverThreshold = overThreshold ? 1 : 0;
      }

      /// <summary>
      /// Returns a new value, so the caller must store it back. For example, a max of 10 and a
      /// total of 15 over 2 commands with 1 over a threshold of 8, updated with 20, give a max of
      /// 20, a total of 35, 3 commands and 2 over.
      /// </summary>
      public RecordCounts Update(long recordCount, bool overThreshold)
      {
        return new RecordCounts
        {
          MaxRecordCount = Math.Max(MaxRecordCount, recordCount),
          TotalRecordCount = TotalRecordCount + recordCount,
          TotalCommandCount = TotalCommandCount + 1,
          CommandCountOverThreshold = CommandCountOverThreshold + (overThreshold ? 1 : 0)
        };
      }
    }

    private class CommandStatistics
    {
      public string CommandText;

      /// <summary>
      /// Seeds the node's aggregate on its first reader and otherwise replaces it with the updated
      /// copy.
      /// </summary>
      public void AddExecuted(int callTreeIndex, long recordCount, bool overThreshold)
      {
        if (!ByNodeStatistics.TryGetValue(callTreeIndex, out var value))
        {
          ByNodeStatistics.Add(callTreeIndex, new RecordCounts(recordCount, overThreshold));
          return;
        }

        ByNodeStatistics[callTreeIndex] = value.Update(recordCount, overThreshold);
      }

      public readonly Dictionary<int, RecordCounts> ByNodeStatistics = new();
    }
  }
}
