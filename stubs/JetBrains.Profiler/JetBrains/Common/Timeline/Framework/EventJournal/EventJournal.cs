// Stands in for the timeline framework's in-memory event journal: keeps events per kind, offsets rounded to the resolution.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Timeline.Framework.Interface.EventJournal;

namespace JetBrains.Common.Timeline.Framework.EventJournal
{
  public class EventJournal : IEventJournal
  {
    private readonly TimeSpan myResolution;
    private readonly Dictionary<int, List<JournalEvent>> myEvents = new Dictionary<int, List<JournalEvent>>();

    public EventJournal(DateTime startTime, TimeSpan resolution, int kindCapacity)
    {
      StartTime = startTime;
      myResolution = resolution;
    }

    public DateTime StartTime { get; }

    public TimeSpan Now => Round(DateTime.Now - StartTime);

    public void Register(EventKind kind, EventValue value, TimeSpan start, TimeSpan? end)
    {
      lock (myEvents)
      {
        if (!myEvents.TryGetValue(kind.Id, out var list))
          myEvents[kind.Id] = list = new List<JournalEvent>();
        list.Add(new JournalEvent(kind, value, Round(start), end is { } e ? Round(e) : null));
      }
    }

    public void StopRunning(EventKind kind, EventValue value, TimeSpan start, TimeSpan end)
    {
      lock (myEvents)
      {
        var list = myEvents.GetValueOrDefault(kind.Id);
        var index = list?.FindIndex(x => x.End == null && x.Value.Equals(value) && x.Start == Round(start)) ?? -1;
        if (index >= 0)
          list[index] = list[index] with { End = Round(end) };
      }
    }

    public void Remove(EventKind kind, EventValue value, TimeSpan start, TimeSpan? end)
    {
      lock (myEvents)
        myEvents.GetValueOrDefault(kind.Id)?.RemoveAll(x => x.Value.Equals(value) && x.Start == Round(start));
    }

    public IReadOnlyList<JournalEvent> GetEvents(EventKind kind)
    {
      lock (myEvents)
        return myEvents.GetValueOrDefault(kind.Id)?.ToArray() ?? Array.Empty<JournalEvent>();
    }

    private TimeSpan Round(TimeSpan time) => TimeSpan.FromTicks(time.Ticks / myResolution.Ticks * myResolution.Ticks);
  }
}
