// Stands in for the IDE's collector of usage statistics counted as they happen.
using JetBrains.UsageStatistics.FUS.EventLog;

namespace JetBrains.UsageStatistics.FUS.Collectors;

public abstract class CounterUsagesCollector
{
  public abstract EventLogGroup GetGroup();
}
