/*
 * Tracks how many SQL connections are open at once for each connection string and call-tree node,
 * and when streaming finishes it reports each peak as an SqlConnectionCount suspicion. An opened
 * event records the connection id with its string and opening node, and raises the open count for
 * that node. The matching closed event looks up the id, lowers the same node's count and forgets
 * the id. Only nodes whose resolved stack has a user frame produce a suspicion, and the processing
 * state turns Ready after the final pass.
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
  public class SqlConnectionCountInspection : IInspection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SqlConnectionCountInspection>();

    private readonly SessionId mySessionId;

    [NotNull] private readonly ICallTree myCallTree;
    /// <summary>
    /// Counts every node examined at the end, including those without a user frame; it is used only
    /// in the summary log.
    /// </summary>
    private int myTotalSuspicionCount;
    private int myTotalSuspicionWithUserFrameCount;
    [NotNull] private readonly Dictionary<string, ConnectionStatistics> myConnectionStatisticsMap = new();
    /// <summary>
    /// Open connections by id, holding what the close event needs to find the right counter; a
    /// close for an id not in this map is ignored.
    /// </summary>
    [NotNull] private readonly Dictionary<Guid, OpenedConnection> myOpenedConnectionsMap = new();
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    [NotNull] private readonly ViewableProperty<ProcessingState> myProcessingState =
      new(DPA.Core.Processing.ProcessingState.Processing);

    public SqlConnectionCountInspection(Lifetime lifetime, [NotNull] IDataEventsProvider dataEventsProvider,
      SessionId sessionId, [NotNull] ICallTree callTree)
    {
      if (dataEventsProvider is null)
        throw new ArgumentNullException(nameof(dataEventsProvider));

      mySessionId = sessionId;
      myCallTree = callTree ?? throw new ArgumentNullException(nameof(callTree));

      dataEventsProvider.OnConnectionClosed.Advise(lifetime, OnConnectionClosed);
      dataEventsProvider.OnConnectionOpened.Advise(lifetime, OnConnectionOpened);

      dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    private void FinalizeInspection(Unit a)
    {
      foreach (var type in myConnectionStatisticsMap.Values)
      {
        foreach (var (callTreeIndex, statistics) in type.ByNodeStatistics)
        {
          // The peak of concurrently open connections at the node is reported, not the number of
          // opens.
          ProceedSuspicion(type, callTreeIndex, statistics.MaxOpenedConnectionsCount);
        }
      }

      ourLogger.Info("SessionId: {0} inspection generate {1} suspicions containing {2} with user frames", mySessionId,
        myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);
      
      // Flips the exposed state from Processing to Ready once every suspicion has fired.
      myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(ConnectionStatistics type, int callTreeIndex, long executionCount)
    {
      myTotalSuspicionCount++;
      // Nodes with no user frame in their stack are counted but produce no suspicion.
      var stackTrace = myCallTree.ResolveStackTrace(callTreeIndex);
      if (stackTrace.HasUserFrame)
      {
        myTotalSuspicionWithUserFrameCount++;
      }
      else
      {
        return;
      }

      var suspicion = new Suspicion<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload>(
        IssueType.SqlConnectionCount, stackTrace,
        new SqlConnectionStringIssuePayload(type.ConnectionString),
        new TotalCountOccurrencePayload((int)executionCount));

      OnSuspicion.Fire(suspicion);
    }

    private void OnConnectionClosed(ConnectionClosed connectionClosed)
    {
      if (!myOpenedConnectionsMap.TryGetValue(connectionClosed.ConnectionId, out var openedConnection))
      {
        ourLogger.Verbose("Command with id: {0} not found", connectionClosed.ConnectionId);
        return;
      }

      // The statistics entry and its node entry exist here because OnConnectionOpened created both
      // before recording the id.
      myConnectionStatisticsMap[openedConnection.ConnectionString].AddClosed(openedConnection.CallTreeIndex);
      myOpenedConnectionsMap.Remove(connectionClosed.ConnectionId);
    }

    private void OnConnectionOpened(EventWithCallstack<ConnectionOpened> connectionOpened)
    {
      // Indexer assignment, so a repeated id replaces the earlier record instead of throwing.
      myOpenedConnectionsMap[connectionOpened.Event.ConnectionId] = new OpenedConnection(connectionOpened.Event.ConnectionString, connectionOpened.CallTreeIndex);

      if (!myConnectionStatisticsMap.TryGetValue(connectionOpened.Event.ConnectionString, out var connectionStatistics))
      {
        connectionStatistics = new ConnectionStatistics
        {
          ConnectionString = connectionOpened.Event.ConnectionString
        };
        myConnectionStatisticsMap.Add(connectionOpened.Event.ConnectionString, connectionStatistics);
      }

      connectionStatistics.AddOpened(connectionOpened.CallTreeIndex);
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;

    private class ConnectionStatistics
    {
      public string ConnectionString;

      /// <summary>
      /// For a new node, value is the default Statistics with both counts at zero, so Opened yields
      /// an open count and a peak of 1. The Add only reserves the key before the indexer overwrites
      /// it.
      /// </summary>
      public void AddOpened(int callTreeIndex)
      {
        if (!ByNodeStatistics.TryGetValue(callTreeIndex, out var value))
        {
          ByNodeStatistics.Add(callTreeIndex, new Statistics());
        }

        ByNodeStatistics[callTreeIndex] = value.Opened();
      }

      public void AddClosed(int callTreeIndex)
      {
        // Lowers only the current count; the peak keeps its value.
        ByNodeStatistics[callTreeIndex] = ByNodeStatistics[callTreeIndex].Closed();
      }

      public readonly Dictionary<int, Statistics> ByNodeStatistics = new();

      public struct Statistics
      {
        public int OpenedConnectionsCount;
        public int MaxOpenedConnectionsCount;

        /// <summary>
        /// Returns a new value that the caller stores back. For example, 2 open with a peak of 3
        /// becomes 3 open with a peak of 3, and one more open gives 4 and 4.
        /// </summary>
        public Statistics Opened()
        {
          return new Statistics
          {
            OpenedConnectionsCount = OpenedConnectionsCount + 1,
            MaxOpenedConnectionsCount = Math.Max(MaxOpenedConnectionsCount, OpenedConnectionsCount + 1)
          };
        }

        public Statistics Closed()
        {
          return new Statistics
          {
            OpenedConnectionsCount = OpenedConnectionsCount - 1,
            MaxOpenedConnectionsCount = MaxOpenedConnectionsCount
          };
        }
      }
    }
    
    /// <summary>
    /// Connection string and opening call-tree node, kept for each open connection id.
    /// </summary>
    private readonly record struct OpenedConnection(string ConnectionString, int CallTreeIndex);
  }
}
