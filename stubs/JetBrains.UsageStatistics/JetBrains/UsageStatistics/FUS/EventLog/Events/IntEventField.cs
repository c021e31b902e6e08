// Stands in for the IDE's usage statistics field of a int.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class IntEventField : EventField<int>
{
  public IntEventField(string name, string description) : base(name, description)
  {
  }
}
