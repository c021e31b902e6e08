// Stands in for the IDE's collector of usage statistics that reports a solution's state when asked.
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
