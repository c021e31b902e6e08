// Stands in for the IDE's usage statistics field with its value.
namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public sealed record EventPair(string Name, object? Value)
{
  public override string ToString() => $"{Name}={Value}";
}
