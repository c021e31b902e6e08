// Stands in for the IDE's collector of a solution's usage statistics, asked for its state events when statistics are gathered.
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;

namespace JetBrains.ReSharper.Feature.Services.FeaturesStatistics;

public abstract class SolutionUsagesCollector
{
  public abstract Task<ISet<MetricEvent>> GetMetricsAsync(Lifetime lifetime);

  public abstract EventLogGroup GetGroup();
}
