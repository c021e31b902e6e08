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

  /// <summary>A group whose metadata and events stay as they are: its version stays 1.</summary>
  public EventLogGroup(string id, string description, EventLogGroupConfiguration configuration, FeatureUsageLogger logger)
    : this(id, description, 1, logger)
  {
  }

  public string Id { get; }

  public string Description { get; }

  public int Version { get; }

  public FeatureUsageLogger Logger { get; }

  public EventId RegisterEvent(string eventId, string description) => new(this, eventId);

  public EventId1<T> RegisterEvent<T>(string eventId, string description, EventField<T> field) => new(this, eventId, field);

  public EventId2<T1, T2> RegisterEvent<T1, T2>(string eventId, string description, EventField<T1> field1, EventField<T2> field2) =>
    new(this, eventId, field1, field2);

  public EventId3<T1, T2, T3> RegisterEvent<T1, T2, T3>(string eventId, string description, EventField<T1> field1, EventField<T2> field2, EventField<T3> field3) =>
    new(this, eventId, field1, field2, field3);

  public VarargEventId RegisterVarargEvent(string eventId, string description, params IEventField[] fields) => new(this, eventId, fields);
}
