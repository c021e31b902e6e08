// Stands in for the IDE's usage statistics event with one field.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class EventId1<T>
{
  private readonly EventLogGroup myGroup;

  public EventId1(EventLogGroup group, string eventId, EventField<T> field)
  {
    myGroup = group;
    EventId = eventId;
    Field = field;
  }

  public string EventId { get; }

  public EventField<T> Field { get; }

  public void Log(T value) => myGroup.Logger.Log(myGroup.Id, EventId, [value]);

  /// <summary>The event with this value, as a collector reports it when asked for its metrics.</summary>
  public MetricEvent Metric(T value) => new(myGroup.Id, EventId, new object?[] { value });
}
