/*
 * Checks how SQL command events reported by more than one data provider, such as EF Core and
 * SqlClient, are cut down to one before subscribers see them. The first test drives the events
 * provider through CLR events, and the second calls the deduplicator directly.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.SolutionComponents;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class SessionEventsTests
  {
    private const string Text = "SELECT 1";

    [Fact]
    public void CommandReportedByTwoProvidersReachesTheInspectionsOnce()
    {
      using var definition = new LifetimeDefinition();
      var clrEvents = new ClrEvents();
      var events = new DataEventsProvider(definition.Lifetime, clrEvents, new ExecutingCommandCache(), new NullSessionStatistics());
      var seen = new List<(ulong, SqlProviderType)>();
      var finished = 0;
      // Records the tick and provider of each command event that gets through.
      events.OnCommandExecuting.AdviseWithTimestamp(definition.Lifetime, e => seen.Add((e.Timestamp, e.Event.Event.SqlProviderType)));
      events.StreamingFinished.Advise(definition.Lifetime, _ => finished++);

      var command = Guid.NewGuid();
      clrEvents.SessionStarted.Fire(new SessionStarted(1, true, 1000, DateTime.UtcNow, 0));
      clrEvents.OnCommandExecutingWithCallstack.Fire(10, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.EfCore, 1, command, Text), 0));
      clrEvents.OnCommandExecutingWithCallstack.Fire(11, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.SqlClient, 1, command, Text), 0));
      // This report, with an empty command id, doesn't get through either.
      clrEvents.OnCommandExecutingWithCallstack.Fire(12, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.EfCore, 1, Guid.Empty, Text), 0));
      clrEvents.EventsFinished.Fire();

      // Only the first EF Core report survives; the SqlClient report of the same command on the
      // same thread is dropped.
      Assert.Equal(new[] { (10UL, SqlProviderType.EfCore) }, seen);
      Assert.Equal(1, finished);
    }

    [Fact]
    public void DuplicateIsOnlyTheOtherProvidersBackToBackReportOnTheSameThread()
    {
      var deduplicator = new EventsDeduplicator();
      Assert.True(deduplicator.CheckDuplicateCommand(1, SqlProviderType.EfCore, Text));
      // A true result means the report is kept. Thread 2 has its own state, so this report doesn't
      // pair with thread 1's.
      Assert.True(deduplicator.CheckDuplicateCommand(2, SqlProviderType.SqlClient, Text));
      // Back to back on thread 1, with the other provider and the same text, this report is
      // dropped.
      Assert.False(deduplicator.CheckDuplicateCommand(1, SqlProviderType.SqlClient, Text));
      // After a drop the pair is spent: a third report is kept.
      Assert.True(deduplicator.CheckDuplicateCommand(1, SqlProviderType.EfCore, Text));
      // A connection in between breaks the pair.
      Assert.True(deduplicator.CheckDuplicateConnection(1, SqlProviderType.EfCore, "db"));
      Assert.True(deduplicator.CheckDuplicateCommand(1, SqlProviderType.SqlClient, Text));
    }
  }
}
