// Stands in for the IDE's usage statistics state event: a group's event and its values, as a collector reports them.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public sealed record MetricEvent(string GroupId, string EventId, object?[] Values)
{
  public override string ToString() => $"{GroupId}.{EventId}({string.Join(", ", Values)})";
}
