/*
 * Drives a monitored process's session data container directly, with faked settings, statistics
 * and storage, along three paths: the CPU and memory handler filling the timeline from timer
 * ticks, removal of one of two issues that share a start, and the SQL duration handler closing an
 * issue a timer tick opened. Each test builds its own container under a lifetime that ends with
 * the test.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Monitoring.DataTypes;
using DPA.Monitoring.Services;
using DPA.Monitoring.Services.EventHandlers;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Tests
{
  public class MonitoringTimelineTests
  {
    // Job 4: a monitored process's CPU and memory arrive in the session's timeline at the timer's pace.
    [Fact]
    public void CpuAndMemoryArriveInTheTimelineAtTheTimersPace()
    {
      using var lifetime = new LifetimeDefinition();
      var pid = Environment.ProcessId;
      // The monitored pid is this test process, so there is a live process to sample.
      var processLifetime = new ProcessLifetime(lifetime.Lifetime, new ProcessStartInfo(pid, DateTime.Now, 1, "app", false, null, default));
      var timer = new TimerService(lifetime.Lifetime);
      var controlEvents = new ControlEvents();
      var container = new MonitoringSessionDataContainer(lifetime.Lifetime, default, Fake<IMonitoringSharedSettings>.Create(), processLifetime,
        new MonitoringDataContainer(lifetime.Lifetime, new DpaRiderModel()), new ProtocolSession(1, false),
        new ClrSessionTickCalculator(lifetime.Lifetime, controlEvents), Fake<IMonitoringSessionStatistics>.Create(), controlEvents, timer,
        Fake<IStreamingStorage>.Create());
      // The handler isn't kept; its effect is read only through the container's timeline.
      new CpuAndMemoryEventHandler(lifetime.Lifetime, container, processLifetime, timer);

      var stopwatch = Stopwatch.StartNew();
      // Polls every 50 ms until three memory samples arrive or ten seconds pass, so a handler that
      // never samples fails the assertions below instead of hanging.
      while (container.Timeline.GetEvents(EventKinds.MemoryUsage).Count < 3 && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
        Thread.Sleep(50);
      var elapsed = stopwatch.Elapsed;

      var memory = container.Timeline.GetEvents(EventKinds.MemoryUsage);
      Assert.True(memory.Count >= 3);
      Assert.True(memory[^1].Value.Value > 0);
      // A later start on the last sample shows the samples were taken at different moments, not
      // one sample repeated.
      Assert.True(memory[^1].Start > memory[0].Start);
      Assert.True(container.Timeline.GetEvents(EventKinds.CpuUsage).Count >= 3);
      // 30 ticks a second, so three samples take at least two tick intervals
      Assert.True(elapsed >= TimeSpan.FromSeconds(2.0 / 30));
    }

    // Issues are kept sorted by start; removing one must remove that issue, not another with the same start.
    [Fact]
    public void RemovingAnIssueLeavesTheOtherIssueWithTheSameStart()
    {
      using var lifetime = new LifetimeDefinition();
      var processLifetime = new ProcessLifetime(lifetime.Lifetime, new ProcessStartInfo(Environment.ProcessId, DateTime.Now, 1, "app", false, null, default));
      var controlEvents = new ControlEvents();
      var container = new MonitoringSessionDataContainer(lifetime.Lifetime, default, Fake<IMonitoringSharedSettings>.Create(), processLifetime,
        new MonitoringDataContainer(lifetime.Lifetime, new DpaRiderModel()), new ProtocolSession(1, false),
        new ClrSessionTickCalculator(lifetime.Lifetime, controlEvents), Fake<IMonitoringSessionStatistics>.Create(), controlEvents,
        new TimerService(lifetime.Lifetime), Fake<IStreamingStorage>.Create());
      var start = DateTime.Now;
      // Both issues start at the same moment and end one and two seconds later, so ordering by
      // start can't tell them apart.
      var first = container.AddIssue(MonitoringDataKind.UiFreeze, start, start.AddSeconds(1), null);
      var second = container.AddIssue(MonitoringDataKind.UiFreeze, start, start.AddSeconds(2), null);

      container.RemoveIssue(first);

      Assert.Equal(1, container.IssueCount);
      // The remaining issue must be the very object added second, not just any issue with that
      // start.
      Assert.Same(second, container.GetIssue(0));
    }

    // A slow SQL command the timer has already reported as an issue is closed with its duration when it finishes.
    [Fact]
    public void SlowSqlCommandOpenedByTheTimerGetsItsDurationWhenItFinishes()
    {
      using var lifetime = new LifetimeDefinition();
      var processLifetime = new ProcessLifetime(lifetime.Lifetime, new ProcessStartInfo(Environment.ProcessId, DateTime.Now, 1, "app", false, null, default));
      var controlEvents = new ControlEvents();
      var tickCalculator = new ClrSessionTickCalculator(lifetime.Lifetime, controlEvents);
      controlEvents.SessionStartedController.Value = new SessionStarted(1, true, 1000, DateTime.Now, 0);
      // The timer is built on an already terminated lifetime, and the test fires its Tick signal
      // by hand.
      var timer = new TimerService(Lifetime.Terminated);
      // Commands that run longer than one second count as slow.
      var settings = Fake<IMonitoringSharedSettings>.Create(("SqlCommandDurationInspectionThreshold", new ViewableProperty<TimeSpan>(TimeSpan.FromSeconds(1))));
      var container = new MonitoringSessionDataContainer(lifetime.Lifetime, default, settings, processLifetime,
        new MonitoringDataContainer(lifetime.Lifetime, new DpaRiderModel()), new ProtocolSession(1, false), tickCalculator,
        Fake<IMonitoringSessionStatistics>.Create(), controlEvents, timer, Fake<IStreamingStorage>.Create());
      var executing = new SignalWithTimestamp<EventWithCallstack<CommandExecuting>>("executing");
      var executed = new SignalWithTimestamp<CommandExecuted>("executed");
      // The faked events provider hands the handler the two signals created above, so firing them
      // plays out the command's life.
      new SqlCommandDurationEventHandler(lifetime.Lifetime, Fake<IDataEventsProvider>.Create(("OnCommandExecuting", executing), ("OnCommandExecuted", executed)),
        settings, timer, tickCalculator, container);
      var commandId = Guid.NewGuid();

      // Start at 1000, tick at 2500 (1500 later, past the one-second threshold), finish at 4000;
      // the expected three seconds is the 3000 between start and finish, read as milliseconds.
      executing.Fire(1000, new EventWithCallstack<CommandExecuting>(new CommandExecuting(SqlProviderType.SqlClient, 1, commandId, "select 1"), 0));
      timer.Tick.Fire(2500);
      executed.Fire(4000, new CommandExecuted(1, commandId, null));

      // One issue, not two: the finish closes the issue the tick opened.
      Assert.Equal(1, container.IssueCount);
      Assert.Equal(TimeSpan.FromSeconds(3), container.GetIssue(0).Duration.Value);
    }
  }
}
