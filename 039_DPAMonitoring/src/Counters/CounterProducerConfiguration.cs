namespace DPA.Monitoring.Counters;

/// <summary>
/// Which event counters and metric instruments a session passes on, as its counter settings name them.
/// </summary>
public sealed class CounterProducerConfiguration
{
  private readonly CounterCollection myCounters;
  private readonly MetricCollection myMetrics;

  public CounterProducerConfiguration(CounterProtocolSessionSettings settings)
  {
    myCounters = new CounterCollection(settings.CountersExpressions, settings.CounterProvidersGuids);
    myMetrics = new MetricCollection(settings.Metrics);
  }

  public System.Collections.Generic.List<DPA.Core.DataCollector.CountersProviderInfo> CounterProviders => myCounters.CounterProviders;

  public bool IsCounterEnabled(string provider, string counter) => myCounters.Contains(provider, counter);

  public bool IsMetricEnabled(string meter, string instrument) => myMetrics.Contains(meter, instrument);
}
