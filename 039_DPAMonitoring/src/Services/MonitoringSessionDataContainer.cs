/*
 * Holds one monitoring session's timeline and issue list, and registers itself with the shared
 * monitoring data container for the lifetime it is created with. Values, events and issues go into
 * an event journal as offsets from its start time, and point values are stamped with the time
 * cached on the last timer tick. Issues get ids from an atomic counter and are kept in a list
 * sorted by start time under a lock, with IssuesUpdated raised after each insert or removal. An
 * issue can be open-ended (StartIssue, then StopIssue), a single span (AddIssue) or made of
 * several ranges (AddIssueWithMultipleRanges, then AddIssueRanges).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using DPA.Core.ControllerScope;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Monitoring.DataTypes;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Timeline.Framework.EventJournal;
using JetBrains.Common.Timeline.Framework.Interface.EventJournal;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services
{
  public class MonitoringSessionDataContainer : IMonitoringSessionDataContainer
  {
    private readonly IStreamingStorage myStreamingStorage;
    /// <summary>
    /// Offset from Timeline.StartTime as of the last timer tick. It stays zero until the first
    /// tick.
    /// </summary>
    private TimeSpan myNow;
    /// <summary>
    /// Issue ids are taken with Interlocked.Increment from 1, so the first issue id is 2.
    /// </summary>
    private int myTimelineValueCounter = 1;
    /// <summary>
    /// Kept sorted by Start through IssueComparer, and every access locks this list.
    /// </summary>
    private readonly List<Issue> myIssues = new List<Issue>();
    /// <summary>
    /// Keyed by (Category, Name), so a later counter with the same key replaces the earlier one.
    /// </summary>
    private readonly ConcurrentDictionary<(string Category, string Name), Counter> myCounters = new ConcurrentDictionary<(string Category, string Name), Counter>();

    public event EventHandler IssuesUpdated;

    public MonitoringSessionDataContainer(
      Lifetime lifetime,
      IProcessorFacade.SessionStartingArgs sessionArgs,
      IMonitoringSharedSettings settings,
      ProcessLifetime processLifetime,
      MonitoringDataContainer dataContainer,
      ProtocolSession session,
      ClrSessionTickCalculator tickCalculator,
      IMonitoringSessionStatistics statistics,
      IControlEvents controlEvents,
      TimerService timerService,
      IStreamingStorage streamingStorage)
    {
      myStreamingStorage = streamingStorage;

      Settings = settings;
      MonitoringContainer = dataContainer;
      ProtocolSession = session;
      SessionStatistics = statistics;
      ProcessLifetime = processLifetime;
      TickCalculator = tickCalculator;
      IsNative = sessionArgs.IsNative;
      ControlEvents = controlEvents;

      // The journal's start time is one second before construction, and every offset written below
      // is measured from it.
      Timeline = new EventJournal(DateTime.Now - TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(1), 32);

      // Ticks are seen only while both this lifetime and the process lifetime are alive, so once
      // the process exits, myNow and Now stop moving.
      timerService.Tick.Advise(Lifetime.Intersect(lifetime, processLifetime.Lifetime), _ =>
      {
        myNow = Timeline.Now;
      });

      session.SnapshotPath.Advise(lifetime, x => SnapshotPath = x);

      // Paired with the removal below when the lifetime terminates.
      dataContainer.RegisterSessionContainer(this);
      lifetime.OnTermination(() =>
      {
        dataContainer.DeleteSessionContainer(this);
      });
    }

    public IEventJournal Timeline { get; }

    public ProtocolSession ProtocolSession { get; }

    public IMonitoringSessionStatistics SessionStatistics { get; }

    public IMonitoringSharedSettings Settings { get; }

    public ClrSessionTickCalculator TickCalculator { get; }

    public MonitoringDataContainer MonitoringContainer { get; }

    public IControlEvents ControlEvents { get; }

    public ProcessLifetime ProcessLifetime { get; }

    /// <summary>
    /// The time of the last tick as a DateTime, not the current clock time.
    /// </summary>
    public DateTime Now => Timeline.StartTime + myNow;

    public IEnumerable<Counter> Counters => myCounters.Values;

    public int IssueCount
    {
      get
      {
        lock (myIssues)
          return myIssues.Count;
      }
    }

    public string SnapshotPath { get; private set; }

    public bool IsNative { get; }

    private struct IssueComparer : IComparer<Issue>
    {
      public int Compare(Issue x, Issue y)
      {
        // Orders by Start only. A null x compares equal to anything, and a null y counts as
        // DateTime's default value.
        return x == null ? 0 : x.Start.CompareTo(y?.Start ?? default);
      }
    }

    public Issue GetIssue(int index)
    {
      // An index out of range returns null rather than throwing.
      lock (myIssues)
        return index < myIssues.Count && index >= 0
          ? myIssues[index]
          : null;
    }

    public void SetCounter(Counter counter)
    {
      myCounters.AddOrUpdate((counter.Category, counter.Name), counter, (_, _) => counter);
    }

    /// <summary>
    /// Kinds without a mapping are dropped. Otherwise the value is stored as a zero-length event at
    /// the last-tick time.
    /// </summary>
    public void AddValue(MonitoringDataKind kind, double value)
    {
      var eventKind = kind.ToEventKind();
      if (eventKind != null)
        Timeline.Register(eventKind.Value, EventValue.From(value), myNow, myNow);
    }
    
    public void AddValue(MonitoringDataKind kind, long value)
    {
      var eventKind = kind.ToEventKind();
      if (eventKind != null)
        Timeline.Register(eventKind.Value, EventValue.From(value), myNow, myNow);
    }

    public void AddEvent(MonitoringDataKind kind, DateTime start, DateTime end)
    {
      // The given start and end become journal offsets, and the event value is always 0.
      var eventKind = kind.ToEventKind();
      if (eventKind != null)
        Timeline.Register(eventKind.Value, EventValue.From(0), start - Timeline.StartTime, end - Timeline.StartTime);
    }

    public Issue AddIssueWithMultipleRanges(MonitoringDataKind kind, IEnumerable<(DateTime start, DateTime end)> ranges, TimeSpan duration, object payload)
    {
      // An id is taken even when the kind has no timeline mapping.
      var issueId = Interlocked.Increment(ref myTimelineValueCounter);

      var eventKind = kind.ToEventKind();

      var rs = new List<(DateTime start, DateTime end)>();

      // For unmapped kinds the ranges are never read, and the issue gets an empty range list.
      if (eventKind != null)
      {
        foreach (var x in ranges)
        {
          Timeline.Register(eventKind.Value, EventValue.From(issueId), x.start - Timeline.StartTime, x.end - Timeline.StartTime);
          rs.Add(x);
        }
      }

      var issue = Issue.CreateIssueWithMultipleRanges(issueId, kind, rs, duration, payload);
      InsertIssue(issue);
      return issue;
    }

    public void AddIssueRanges(Issue issue, IEnumerable<(DateTime start, DateTime end)> ranges, TimeSpan totalDuration)
    {
      // Unmapped kinds return before the range-list check, so nothing is recorded or thrown for
      // them.
      var kind = issue.Kind.ToEventKind();
      if (kind == null)
      {
        return;
      }

            
      if (issue.Ranges == null)
      {
        throw new InvalidOperationException("Issue should be created with AddIssueWithMultipleRanges");
      }

      DateTime? lastEnd = null;
      foreach (var (rangeStart, rangeEnd) in ranges)
      {
        Timeline.Register(kind.Value, EventValue.From(issue.Id), rangeStart - Timeline.StartTime, rangeEnd - Timeline.StartTime);
        issue.Ranges?.Add((rangeStart, rangeEnd));
        lastEnd = rangeEnd;
      }
      
      // End becomes the last range's end, or null if no range was given. Duration is replaced by
      // totalDuration, not added to.
      issue.End.Value = lastEnd;
      issue.Duration.Value = totalDuration;
    }

    public Issue AddIssue(MonitoringDataKind kind, DateTime start, DateTime end, object payload)
    {
      var issue = Issue.CreateIssue(Interlocked.Increment(ref myTimelineValueCounter), kind, start, end, payload);
      var eventKind = issue.Kind.ToEventKind();
      if (eventKind != null)
        Timeline.Register(eventKind.Value, EventValue.From(issue.Id), start - Timeline.StartTime, end - Timeline.StartTime);
      InsertIssue(issue);
      return issue;
    }

    public Issue StartIssue(MonitoringDataKind kind, DateTime start, object payload)
    {
      var issue = Issue.CreateIssueWithoutEnd(Interlocked.Increment(ref myTimelineValueCounter), kind, start, payload);
      var eventKind = issue.Kind.ToEventKind();
      if (eventKind != null)
        Timeline.Register(eventKind.Value, EventValue.From(issue.Id), start - Timeline.StartTime, null);
      InsertIssue(issue);
      return issue;
    }

    public void StopIssue(Issue issue, DateTime end)
    {
      var kind = issue.Kind.ToEventKind();
      if (kind != null)
        Timeline.StopRunning(kind.Value, EventValue.From(issue.Id), issue.Start - Timeline.StartTime, end - Timeline.StartTime);
      issue.End.Value = end;
      // For example, a Start 10 s and an end 12.5 s after the journal start give a Duration of 2.5
      // s.
      issue.Duration.Value = end - issue.Start;
    }

    public void RemoveIssue(Issue issue)
    {
      var kind = issue.Kind.ToEventKind();
      if (kind != null)
      {
        // Issues with ranges are removed range by range, and the others as one span from Start to
        // End.
        if (issue.Ranges != null)
        {
          foreach (var range in issue.Ranges)
          {
            Timeline.Remove(kind.Value, EventValue.From(issue.Id), range.start - Timeline.StartTime, range.end - Timeline.StartTime);
          }
        }
        else
        {
          Timeline.Remove(kind.Value, EventValue.From(issue.Id), issue.Start - Timeline.StartTime, issue.End.Value - Timeline.StartTime);
        }
      }

      lock (myIssues)
      {
        // Equal Start values compare equal, so the search may land on a different issue with the
        // same Start; the exact instance is then looked up.
        var index = myIssues.BinarySearch(issue, default(IssueComparer));
        if (index >= 0 && !ReferenceEquals(myIssues[index], issue))
          index = myIssues.FindIndex(x => ReferenceEquals(x, issue));
        if (index < 0)
        {
          throw new InvalidOperationException("Issue was not found");
        }
        myIssues.RemoveAt(index);
      }

      IssuesUpdated?.Invoke(this, EventArgs.Empty);
    }

    public int GetIssueIndex(Issue issue)
    {
      lock (myIssues)
        return myIssues.BinarySearch(issue, default(IssueComparer));
    }

    public int GetNearestIssueIndex(DateTime time)
    {
      lock (myIssues)
      {
        // For example, with Starts at 1 s, 5 s and 9 s, a time of 6 s gives ~2, so index 1, the
        // issue at 5 s. A time before 1 s gives 0, and so does an empty list, where GetIssue(0)
        // returns null.
        var index = myIssues.BinarySearch(Issue.CreateStub(time), default(IssueComparer));
        if (index < 0)
          index = Math.Max(0, ~index - 1);
        return index;
      }
    }

    public void DontRemoveSnapshot()
    {
      myStreamingStorage.TakeSnapshotFileOwnership();
    }

    private void InsertIssue(Issue issue)
    {
      lock (myIssues)
      {
        // When an issue with an equal Start exists, the new one goes before it. Otherwise the
        // complement gives the insertion point.
        var index = myIssues.BinarySearch(issue, default(IssueComparer));
        if (index < 0)
          index = ~index;
        myIssues.Insert(index, issue);
      }
      
      IssuesUpdated?.Invoke(this, EventArgs.Empty);
    }
  }
}
