// Stands in for the IDE's usage statistics event with a list of fields, logged with any of them.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class VarargEventId
{
  private readonly EventLogGroup myGroup;

  public VarargEventId(EventLogGroup group, string eventId, IReadOnlyList<IEventField> fields)
  {
    myGroup = group;
    EventId = eventId;
    Fields = fields;
  }

  public string EventId { get; }

  public IReadOnlyList<IEventField> Fields { get; }

  /// <summary>Logs the given fields' values; a pair of a field the event does not list is refused.</summary>
  public void Log(params EventPair[] pairs)
  {
    var unknown = pairs.FirstOrDefault(pair => Fields.All(field => field.Name != pair.Name));
    if (unknown != null) throw new System.ArgumentException($"{unknown.Name} is not a field of {EventId}");
    myGroup.Logger.Log(myGroup.Id, EventId, pairs);
  }
}
