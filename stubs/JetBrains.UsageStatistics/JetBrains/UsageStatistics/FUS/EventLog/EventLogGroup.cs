// Stands in for the IDE's group of usage statistics events, registered by id and version.
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;

namespace JetBrains.UsageStatistics.FUS.EventLog;

public class EventLogGroup
{
  public EventLogGroup(string id, string description, int version, FeatureUsageLogger logger)
  {
    Id = id;
    Description = description;
    Version = version;
    Logger = logger;
  }

  public string Id { get; }

  public string Description { get; }

  public int Version { get; }

  public FeatureUsageLogger Logger { get; }

  public EventId1<T> RegisterEvent<T>(string eventId, string description, EventField<T> field) => new(this, eventId, field);

  public EventId2<T1, T2> RegisterEvent<T1, T2>(string eventId, string description, EventField<T1> field1, EventField<T2> field2) =>
    new(this, eventId, field1, field2);
}
