// Stands in for the IDE's usage statistics field of a long.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class LongEventField : EventField<long>
{
  public LongEventField(string name, string description) : base(name, description)
  {
  }
}
