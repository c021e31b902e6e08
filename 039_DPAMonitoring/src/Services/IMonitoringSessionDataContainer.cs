/*
 * Declares the per-session store that monitoring code writes to: values, timed events and issues,
 * each tagged with a MonitoringDataKind, alongside the session's protocol session, settings,
 * timeline and clock. Issues form an indexed list read through IssueCount and GetIssue, and
 * IssuesUpdated is the event for changes to it.
 */
namespace DPA.Monitoring.Services {
  using System;
  using System.Collections.Generic;
  using DPA.Core.ControllerScope;
  using DPA.Core.Settings;
  using DPA.Core.SolutionComponents;
  using JetBrains.Common.Timeline.Framework.Interface.EventJournal;
  using JetBrains.Rider.Model;

  public interface IMonitoringSessionDataContainer {
    event EventHandler IssuesUpdated;

    ClrSessionTickCalculator TickCalculator { get; }
    MonitoringDataContainer MonitoringContainer { get; }
    ProtocolSession ProtocolSession { get; }
    IMonitoringSessionStatistics SessionStatistics { get; }
    IMonitoringSharedSettings Settings { get; }
    IControlEvents ControlEvents { get; }
    bool IsNative { get; }
    string SnapshotPath { get; }
    IEventJournal Timeline { get; }
    DateTime Now { get; }
    ProcessLifetime ProcessLifetime { get; }
    IEnumerable<Counter> Counters { get; }

    /// <summary>
    /// IssueCount is the size of the list that GetIssue, GetIssueIndex and GetNearestIssueIndex
    /// index into.
    /// </summary>
    int IssueCount { get; }

    Issue GetIssue(int index);
    void SetCounter(Counter counter);
    void AddValue(MonitoringDataKind kind, double value);
    void AddValue(MonitoringDataKind kind, long value);
    void AddEvent(MonitoringDataKind kind, DateTime start, DateTime end);
    Issue AddIssueWithMultipleRanges(MonitoringDataKind kind, IEnumerable<(DateTime start, DateTime end)> ranges, TimeSpan duration, object payload = null);
    void AddIssueRanges(Issue issue, IEnumerable<(DateTime start, DateTime end)> ranges, TimeSpan totalDuration);
    Issue AddIssue(MonitoringDataKind kind, DateTime start, DateTime end, object payload = null);
    /// <summary>
    /// The returned Issue is the handle that StopIssue later takes to give the issue its end time.
    /// </summary>
    Issue StartIssue(MonitoringDataKind kind, DateTime start, object payload = null);
    void StopIssue(Issue issue, DateTime end);
    void RemoveIssue(Issue issue);
    int GetIssueIndex(Issue issue);
    int GetNearestIssueIndex(DateTime time);
    void DontRemoveSnapshot();
  }
}
