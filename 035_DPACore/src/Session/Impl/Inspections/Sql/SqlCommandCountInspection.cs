/*
 * Counts SQL command executions, grouped by command text and then by call tree node. Each
 * executing event bumps a counter for its text and node. When streaming ends, every (text, node)
 * pair is checked against its resolved stack trace, and pairs with a user frame are raised as
 * SqlCommandCount suspicions carrying the total count. The processing state then moves from
 * Processing to Ready.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
namespace DPA.Core.Session.Impl.Inspections.Sql
{
  public class SqlCommandCountInspection : IInspection
  {
    private readonly ISignal<Suspicion> myOnSuspicion = new Signal<Suspicion>();
    private readonly SessionId mySessionId;
    /// <summary>
    /// Keyed by command text, so executions of identical SQL from different places share one entry.
    /// </summary>
    private readonly Dictionary<string, CommandStatistics> myCommandStatisticsMap = new Dictionary<string, CommandStatistics>();
    [NotNull]
    private readonly ICallTree myCallTree;
    private readonly ViewableProperty<ProcessingState> myProcessingState = new ViewableProperty<ProcessingState>(DPA.Core.Processing.ProcessingState.Processing);
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlCommandCountInspection>();
    /// <summary>
    /// Counts every (text, node) pair examined at the end, whether or not it led to a suspicion.
    /// </summary>
    private int myTotalSuspicionCount;

    public ISignal<Suspicion> OnSuspicion
    {
      get {
        return myOnSuspicion;
      }
    }

    /// <summary>
    /// Counts only the pairs whose stack had a user frame, that is, the suspicions actually fired.
    /// </summary>
    private int myTotalSuspicionWithUserFrameCount;

    public SqlCommandCountInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider, SessionId sessionId, [NotNull] ICallTree callTree)
    {
      if (dataEventsProvider == null) throw new ArgumentNullException("dataEventsProvider");
      mySessionId = sessionId;
      myCallTree = callTree ?? throw new ArgumentNullException("callTree");
      // Both handlers are tied to the lifetime, so events stop reaching this inspection once it
      // ends.
      dataEventsProvider.OnCommandExecuting.Advise(lifetime, OnCommandExecuting);
      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    /// <summary>
    /// Runs once streaming has finished, so the counts it reports are final. Example: a text run
    /// three times from node 7 and once from node 9 is stored as {7: 3, 9: 1} and yields two
    /// suspicions, with counts 3 and 1, if both stacks have user frames.
    /// </summary>
    private void FinalizeInspection(Unit _)
    {
      foreach (CommandStatistics commandStatistics in myCommandStatisticsMap.Values)
        using (var enumerator = commandStatistics.ByNodeStatistics.GetEnumerator())
          while (enumerator.MoveNext())
          {
            KeyValuePair<int, long> node = enumerator.Current;
            ProceedSuspicion(commandStatistics, node.Key, node.Value);
          }
      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames", mySessionId, myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);
      // Ready is set only after all suspicions have fired and the summary is logged, so observers
      // of the state see complete results.
      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(CommandStatistics type, int callTreeIndex, long executionCount)
    {
      myTotalSuspicionCount++;
      RuntimeStackTrace stackTrace = myCallTree.ResolveStackTrace(callTreeIndex);
      // Stacks with no user frame are counted in the total but raise no suspicion.
      if (!stackTrace.HasUserFrame)
        return;
      myTotalSuspicionWithUserFrameCount++;
      var suspicion = new Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(IssueType.SqlCommandCount, stackTrace, new SqlCommandTextIssuePayload(type.CommandText), new TotalCountOccurrencePayload(executionCount));
      OnSuspicion.Fire(suspicion);
    }

    private void OnCommandExecuting(EventWithCallstack<CommandExecuting> commandExecuted)
    {
      CommandStatistics stat;
      // The first execution of a text creates its statistics entry; later ones reuse it.
      if (!myCommandStatisticsMap.TryGetValue(commandExecuted.Event.CommandText, out stat))
      {
        stat = new CommandStatistics()
        {
          CommandText = commandExecuted.Event.CommandText
        };
        myCommandStatisticsMap.Add(commandExecuted.Event.CommandText, stat);
      }
      stat.AddExecuting(commandExecuted.CallTreeIndex);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState
    {
      get {
        return myProcessingState;
      }
    }

    /// <summary>
    /// Per-text statistics: one execution counter per call tree index.
    /// </summary>
    protected class CommandStatistics
    {
      // Key - CallTreeIndex, value - execution count
      public readonly Dictionary<int, long> ByNodeStatistics = new Dictionary<int, long>();
      public string CommandText;
      public void AddExecuting(int callTreeIndex)
      {
        long executionCount;
        // A node seen for the first time starts at 1; otherwise its stored count is incremented.
        if (!ByNodeStatistics.TryGetValue(callTreeIndex, out executionCount))
        {
          ByNodeStatistics.Add(callTreeIndex, 1);
          return;
        }
        ByNodeStatistics[callTreeIndex] = executionCount + 1L;
      }
    }
  }
}
