// Stands in for the IDE's factory of usage statistics event fields.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public static class EventFields
{
  public static EventField<int> Int(string name, string description) => new(name, description);

  public static EventField<T> Enum<T>(string name, string description) where T : struct, System.Enum => new(name, description);
}
