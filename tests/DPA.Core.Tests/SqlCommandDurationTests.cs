/*
 * Checks the SQL command duration inspection and the command count suppressor. The inspection
 * matches each executed event to the executing event with the same command id and sums durations
 * per command text from user-code stacks. It counts the runs above a 500 ms threshold, and a
 * command without a reported duration is timed from the event ticks. A theory checks which Command
 * and Count message id parameters suppress a command count issue.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Metadata;
using DPA.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;

namespace DPA.Core.Tests
{
  public class SqlCommandDurationTests
  {
    /// <summary>
    /// Call-tree node indexes that the CallTree below resolves to a user stack and a library stack.
    /// </summary>
    private const int UserNode = 3, LibraryNode = 4;

    [Fact]
    public void SumsDurationsPerCommandTextAndCountsOnlyThoseOverTheThreshold()
    {
      using var definition = new LifetimeDefinition();
      var clrEvents = new ClrEvents();
      var cache = new ExecutingCommandCache();
      var events = new DataEventsProvider(definition.Lifetime, clrEvents, cache, new NullSessionStatistics());
      var inspection = new SqlCommandDurationInspection(definition.Lifetime, events, default, cache, new CallTree(), new Threshold());
      var suspicions = new List<Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload>>();
      inspection.OnSuspicion.Advise(definition.Lifetime, s => suspicions.Add((Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload>) s));

      clrEvents.SessionStarted.Fire(new SessionStarted(1, true, 1000, DateTime.UtcNow, 0));
      ulong time = 10;
      void Execute(int node, int milliseconds)
      {
        var id = Guid.NewGuid();
        clrEvents.OnCommandExecutingWithCallstack.Fire(time++, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.SqlClient, 1, id, "UPDATE Stock"), node));
        clrEvents.OnCommandExecuted.Fire(time++, new CommandExecuted(1, id, TimeSpan.FromMilliseconds(milliseconds)));
      }
      Execute(UserNode, 100);
      Execute(UserNode, 500);
      Execute(UserNode, 750);
      // The 900 ms run sits on the library node, so it is left out of every figure.
      Execute(LibraryNode, 900);
      clrEvents.EventsFinished.Fire();

      // Durations of 100, 500 and 750 ms give a max of 750, a total of 1350 and a count of 3. Only
      // 750 is over the 500 ms threshold, since 500 itself doesn't count.
      var payload = Assert.Single(suspicions).OccurrencePayload;
      Assert.Equal((750, 1350, 3, 1), ((int) payload.MaxDuration.TotalMilliseconds, (int) payload.TotalDuration.TotalMilliseconds, payload.Count, payload.CountOverThreshold));
      Assert.Equal(ProcessingState.Ready, inspection.ProcessingState.Value);
    }

    [Fact]
    public void ACommandWithoutItsOwnDurationIsTimedInTheSessionsTimerResolution()
    {
      using var definition = new LifetimeDefinition();
      var clrEvents = new ClrEvents();
      var cache = new ExecutingCommandCache();
      var events = new DataEventsProvider(definition.Lifetime, clrEvents, cache, new NullSessionStatistics());
      var inspection = new SqlCommandDurationInspection(definition.Lifetime, events, default, cache, new CallTree(), new Threshold());
      var suspicions = new List<Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload>>();
      inspection.OnSuspicion.Advise(definition.Lifetime, s => suspicions.Add((Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload>) s));

      // 1000 ticks a second: the command runs from tick 1000 to tick 1600, 600 ms.
      clrEvents.SessionStarted.Fire(new SessionStarted(1, true, 1000, DateTime.UtcNow, 0));
      var id = Guid.NewGuid();
      clrEvents.OnCommandExecutingWithCallstack.Fire(1000, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.SqlClient, 1, id, "UPDATE Stock"), UserNode));
      // A null duration makes the inspection use the ticks between the two events.
      clrEvents.OnCommandExecuted.Fire(1600, new CommandExecuted(1, id, null));
      clrEvents.EventsFinished.Fire();

      var payload = Assert.Single(suspicions).OccurrencePayload;
      // 600 ms is above the 500 ms threshold, so it counts once over it.
      Assert.Equal((600, 1), ((int) payload.MaxDuration.TotalMilliseconds, payload.CountOverThreshold));
    }

    /// <summary>
    /// Every given parameter kind must match. Command matches by substring of SELECT * FROM Orders.
    /// Count is compared with the issue's count of 3: 3 matches, 2 doesn't, and a non-number never
    /// does. No parameters at all also suppress.
    /// </summary>
    [Theory]
    [InlineData(null, null, true)]
    [InlineData("Orders", null, true)]
    [InlineData("Stock", null, false)]
    [InlineData(null, "3", true)]
    [InlineData(null, "2", false)]
    [InlineData(null, "many", false)]
    [InlineData("Orders", "2", false)]
    public void CommandCountSuppressionNeedsEveryGivenFilterKindToMatch(string command, string count, bool suppressed)
    {
      var occurrence = new Occurrence<TotalCountOccurrencePayload>(new OccurrenceId(1), new TotalCountOccurrencePayload(3), new SessionInfo("/app/App", DateTime.UtcNow));
      var issue = new Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(new IssueId(1), IssueType.SqlCommandCount,
        new SqlCommandTextIssuePayload("SELECT * FROM Orders"), occurrence, occurrence, occurrence, new StackTrace(Array.Empty<StackFrame>()));
      var parameters = new List<KeyValuePair<string, string>>();
      // Only given parameters are added, so a null case leaves that kind out of the check.
      if (command != null) parameters.Add(new("Command", command));
      if (count != null) parameters.Add(new("Count", count));

      Assert.Equal(suppressed, new SqlCommandCountIssueTypeSuppressor().IsSuppressedByMessageIdFilter(issue, parameters));
    }

    /// <summary>
    /// Sets a threshold only for SQL command duration: 500 ms expressed as TimeSpan ticks.
    /// </summary>
    private class Threshold : IInspectingRelevanceThreshold
    {
      public int IssuesCount => 0;
      public IReadOnlyDictionary<IssueType, long> GetThresholds() =>
        new Dictionary<IssueType, long> { [IssueType.SqlCommandDuration] = TimeSpan.FromMilliseconds(500).Ticks };
      public long? ResolveTreeThreshold => null;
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
