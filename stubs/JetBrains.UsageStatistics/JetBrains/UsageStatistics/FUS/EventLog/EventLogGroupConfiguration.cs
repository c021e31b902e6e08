// Stands in for the IDE's kind of a usage statistics group: whether its metadata and events may change.
namespace JetBrains.UsageStatistics.FUS.EventLog;

public sealed class EventLogGroupConfiguration
{
  public static readonly EventLogGroupConfiguration StableMetadataAndEvents = new();
}
