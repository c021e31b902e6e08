// Stands in for the IDE's factory of usage statistics event fields.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public static class EventFields
{
  public static IntEventField Int(string name, string description) => new(name, description);

  public static LongEventField Long(string name, string description) => new(name, description);

  public static RoundedLongEventField RoundedLong(string name, string description) => new(name, description);

  public static EventField<bool> Boolean(string name, string description) => new(name, description);

  public static EventField<T> Enum<T>(string name, string description) where T : struct, System.Enum => new(name, description);
}
