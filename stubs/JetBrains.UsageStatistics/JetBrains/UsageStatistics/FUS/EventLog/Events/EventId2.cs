// Stands in for the IDE's usage statistics event with two fields.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class EventId2<T1, T2>
{
  public EventId2(EventLogGroup group, string eventId, EventField<T1> field1, EventField<T2> field2)
  {
    Group = group;
    EventId = eventId;
    Field1 = field1;
    Field2 = field2;
  }

  public EventLogGroup Group { get; }

  public string EventId { get; }

  public EventField<T1> Field1 { get; }

  public EventField<T2> Field2 { get; }

  /// <summary>The event with these values, as a collector reports it when asked for its metrics.</summary>
  public void Log(T1 value1, T2 value2) => Group.Logger.Log(Group.Id, EventId, [value1, value2]);

  public MetricEvent Metric(T1 value1, T2 value2) => new(Group.Id, EventId, new object?[] { value1, value2 });
}
