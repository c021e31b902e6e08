// Stands in for the IDE's usage statistics event with three fields.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class EventId3<T1, T2, T3>
{
  private readonly EventLogGroup myGroup;

  public EventId3(EventLogGroup group, string eventId, EventField<T1> field1, EventField<T2> field2, EventField<T3> field3)
  {
    myGroup = group;
    EventId = eventId;
    Fields = (field1, field2, field3);
  }

  public string EventId { get; }

  public (EventField<T1>, EventField<T2>, EventField<T3>) Fields { get; }

  public void Log(T1 value1, T2 value2, T3 value3) => myGroup.Logger.Log(myGroup.Id, EventId, [value1, value2, value3]);
}
