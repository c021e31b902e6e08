// Stands in for the timeline framework's event journal: the timeline's events by kind, at offsets from its start time.
using System;
using System.Collections.Generic;

namespace JetBrains.Common.Timeline.Framework.Interface.EventJournal
{
  public interface IEventJournal
  {
    DateTime StartTime { get; }
    TimeSpan Now { get; }
    void Register(EventKind kind, EventValue value, TimeSpan start, TimeSpan? end);
    void StopRunning(EventKind kind, EventValue value, TimeSpan start, TimeSpan end);
    void Remove(EventKind kind, EventValue value, TimeSpan start, TimeSpan? end);
    IReadOnlyList<JournalEvent> GetEvents(EventKind kind);
  }
}
