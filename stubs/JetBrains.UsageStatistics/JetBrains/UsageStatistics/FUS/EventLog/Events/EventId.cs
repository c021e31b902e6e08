// Stands in for the IDE's usage statistics event with no fields.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class EventId
{
  private readonly EventLogGroup myGroup;

  public EventId(EventLogGroup group, string eventId)
  {
    myGroup = group;
    Id = eventId;
  }

  public string Id { get; }

  public void Log() => myGroup.Logger.Log(myGroup.Id, Id, []);
}
