/*
 * Checks that the SQL command count inspection counts runs of each command text whose stack
 * reaches user code. It reports the counts as suspicions only when event streaming finishes, and
 * then switches to Ready.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Metadata;
using DPA.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;

namespace DPA.Core.Tests
{
  public class SqlCommandCountInspectionTests
  {
    /// <summary>
    /// Call-tree node indexes that the CallTree below resolves to a user stack and a library stack.
    /// </summary>
    private const int UserNode = 3, LibraryNode = 4;

    [Fact]
    public void CountsEachCommandTextPerUserStackWhenStreamingFinishes()
    {
      using var definition = new LifetimeDefinition();
      var clrEvents = new ClrEvents();
      var events = new DataEventsProvider(definition.Lifetime, clrEvents, new ExecutingCommandCache(), new NullSessionStatistics());
      var inspection = new SqlCommandCountInspection(definition.Lifetime, events, default, new CallTree());
      var suspicions = new List<Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>>();
      inspection.OnSuspicion.Advise(definition.Lifetime, s => suspicions.Add((Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>) s));

      clrEvents.SessionStarted.Fire(new SessionStarted(1, true, 1000, DateTime.UtcNow, 0));
      ulong time = 10;
      // Each run gets a fresh command id and the next tick, on thread 1 through SqlClient.
      void Execute(string text, int node) =>
        clrEvents.OnCommandExecutingWithCallstack.Fire(time++, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.SqlClient, 1, Guid.NewGuid(), text), node));
      for (var i = 0; i < 3; i++)
        Execute("SELECT 1", UserNode);
      Execute("SELECT 2", UserNode);
      Execute("SELECT 1", LibraryNode);
      // Nothing is reported while events are still streaming.
      Assert.Empty(suspicions);

      clrEvents.EventsFinished.Fire();

      // SELECT 1 counts 3, not 4, because its run from the library node is left out. SELECT 2
      // counts its single run.
      Assert.Equal(new[] { ("SELECT 1", 3L), ("SELECT 2", 1L) },
        suspicions.ConvertAll(s => (s.IssuePayload.CommandText, s.Metric)).ToArray());
      Assert.All(suspicions, s => Assert.Equal(IssueType.SqlCommandCount, s.IssueType));
      Assert.Equal(ProcessingState.Ready, inspection.ProcessingState.Value);
    }

    // Node 3 stands in user code (its frame has a sequence point), node 4 only in a library.
    private class CallTree : ICallTree
    {
      /// <summary>
      /// Returns a one-frame trace whose frame carries a sequence point only for the user node.
      /// </summary>
      public RuntimeStackTrace ResolveStackTrace(int calltreeIndex) => new(new[]
      {
        new RuntimeStackFrame(calltreeIndex, calltreeIndex == UserNode ? new JoinedSequencePoint(0, Array.Empty<DocumentPosition>()) : null, 0)
      });

      /// <summary>
      /// These throw, so any call to them during the test fails it.
      /// </summary>
      public RuntimeStackTrace ResolveStackTraceByMethodIndex(int managedMethodIndex) => throw new NotSupportedException();

      public bool TryResolveByMethodToken(Guid mvid, MetadataToken token, out int managedMethodIndex) => throw new NotSupportedException();
    }
  }
}
