// Stands in for the IDE's usage statistics event field of any type, as a vararg event lists its fields.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public interface IEventField
{
  string Name { get; }
}
