/*
 * Describes a detected monitoring issue: its kind, its start time, optional time ranges and an
 * opaque payload. End and duration are observable properties that may be unset. Instances come
 * only from the static factories, and each factory decides how end and duration are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.DataFlow;

namespace DPA.Monitoring.Services
{
public sealed class Issue
{
    private readonly int myID;
    private readonly MonitoringDataKind myKind;
    private readonly DateTime myStart;
    [CanBeNull] private readonly object myPayload;
    

    private Issue(int id, MonitoringDataKind kind, DateTime start, DateTime? end, TimeSpan? duration, [CanBeNull] List<(DateTime start, DateTime end)>? ranges, [CanBeNull] object payload)
    {
      myID = id;
      myKind = kind;
      myStart = start;
      myPayload = payload;
      // End and Duration are observable properties, so subscribers see any later change to them.
      End = new Property<DateTime?>("End", end);
      Duration = new Property<TimeSpan?>("Duration", duration);
      Ranges = ranges;
    }

    public static Issue CreateIssueWithMultipleRanges(int id, MonitoringDataKind kind, List<(DateTime start, DateTime end)> ranges, TimeSpan duration, [CanBeNull] object payload)
    {
      // The ranges list must not be empty. The issue runs from the first range's start to the last
      // range's end, and the duration is taken as given rather than computed.
      DateTime start = ranges.First().start;
      DateTime end = ranges.Last().end;
      return new Issue(id, kind, start, end, duration, ranges, payload);
    }
    
    public static Issue CreateIssue(int id, MonitoringDataKind kind, DateTime start, DateTime end, [CanBeNull] object payload)
    {
      // Duration is end minus start, so a start of 10:00 and an end of 10:05 give 5 minutes.
      return new Issue(id, kind, start, end, end - start, null, payload);
    }

    public static Issue CreateIssueWithoutEnd(int id, MonitoringDataKind kind, DateTime start, [CanBeNull] object payload)
    {
      return new Issue(id, kind, start, null, null, null,  payload);
    }

    public static Issue CreateStub(DateTime start)
    {
      // Builds a placeholder with id 0, MemoryUsage kind, and no end, duration, ranges or payload.
      return new Issue(0, MonitoringDataKind.MemoryUsage, start, null, null, null, null);
    }
    
    public MonitoringDataKind Kind => myKind;
    public DateTime Start => myStart;
    public IProperty<DateTime?> End { get; }
    public IProperty<TimeSpan?> Duration { get; }
    public List<(DateTime start, DateTime end)>? Ranges { get; }

    public object Payload => myPayload;
    
    public int Id => myID;
}
}
