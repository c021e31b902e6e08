/*
 * Records UI freezes from message-check delay events that reach the configured threshold, each as
 * an issue covering the delay before the event. When the issue count setting is int.MaxValue,
 * every freeze is recorded. Otherwise a bounded container keeps only the longest delays, and any
 * issue it displaces is removed from the session.
 */
namespace DPA.Monitoring.Services.EventHandlers
{
  using System;
  using Core.DataCollector.Dal;
  using Core.DataCollector.Dal.Win32k;
  using Core.Session;
  using Core.Settings;
  using Core.Util;
  using JetBrains.Annotations;
  using JetBrains.Collections.Viewable;
  using JetBrains.Common.Util;
  using JetBrains.Lifetimes;

  public class UiFreezeProvider
  {
    private record ExistingIssue(uint DelayTimeMs, Issue Issue)
    {
      public Issue Issue { get; set; } = Issue;
    }

    public UiFreezeProvider([NotNull] Lifetime lifetime, IClrEvents clrEvents, ClrSessionTickCalculator sessionTickCalculator,
      IMonitoringSessionDataContainer sessionDataContainer, IMonitoringSharedSettings settings)
    {
      var thresholdMs = (long)settings.UiFreezeInspectionThreshold.Value.TotalMilliseconds;
      LimitedCountContainer<ExistingIssue> existingIssues = null;
      if (settings.UiFreezeIssuesCount.Value != int.MaxValue)
      {
        // The comparator orders entries by delay, longest first.
        existingIssues = new LimitedCountContainer<ExistingIssue>(settings.UiFreezeIssuesCount.Value,
          (issue1, issue2) => issue2.DelayTimeMs.CompareTo(issue1.DelayTimeMs));
      }

      clrEvents.OnMessageCheckDelay.AdviseWithTimestamp(lifetime, x =>
      {
        if (!settings.IsEnabledUiFreezeInspection.Value)
        {
          return;
        }

        // Without tick conversion the event's timestamp can't be mapped to session time, so the
        // event is skipped.
        if (!sessionTickCalculator.CanConvert)
        {
          return;
        }

        var endTime = sessionTickCalculator.ToDateTime(x.Timestamp);
        var evt = x.Event;
        if (evt.DelayTimeMs < thresholdMs)
        {
          return;
        }

        if (existingIssues == null)
        {
          // The issue starts one delay before its end: an event ending at 5000 ms with a 1500 ms
          // delay gives a start at 3500 ms.
          sessionDataContainer.AddIssue(MonitoringDataKind.UiFreeze, endTime.Subtract(TimeSpan.FromMilliseconds(evt.DelayTimeMs)),
            endTime);
          return;
        }

        evt = x.Event;
        var issue = new ExistingIssue(evt.DelayTimeMs, null);
        var maybeIssue = existingIssues.Add(issue);
        // Issue is assigned only after Add, so the new entry is the only one here whose Issue can
        // still be null.
        if (maybeIssue.HasValue && maybeIssue.Value.Issue == null)
        {
          return; //So just drop the event
        }

        // The record's Issue is set after it is already in the container; the container holds the
        // same record object, so it sees the new value.
        issue.Issue = sessionDataContainer.AddIssue(MonitoringDataKind.UiFreeze, endTime.Subtract(TimeSpan.FromMilliseconds(evt.DelayTimeMs)),
          endTime);
        if (maybeIssue.HasValue)
        {
          // The entry pushed out by the new one has its issue taken off the session.
          sessionDataContainer.RemoveIssue(maybeIssue.Value.Issue);
        }
      });
    }
  }
}
