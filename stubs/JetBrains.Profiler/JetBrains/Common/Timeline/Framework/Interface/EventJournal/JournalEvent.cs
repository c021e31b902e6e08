// Stands in for one entry of the timeline framework's event journal: a kind, a value and its time range (End null while running).
using System;

namespace JetBrains.Common.Timeline.Framework.Interface.EventJournal
{
  public readonly record struct JournalEvent(EventKind Kind, EventValue Value, TimeSpan Start, TimeSpan? End);
}
