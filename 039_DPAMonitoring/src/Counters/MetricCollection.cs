/*
 * Wraps a map from meter name to allowed instrument names and answers whether a given meter and
 * instrument pair is selected.
 */
using System.Collections.Generic;
using DPA.Core.DataCollector;
using JetBrains.Util;

namespace DPA.Monitoring.Counters;

public sealed class MetricCollection
{
  private readonly Dictionary<string, string[]> myMetrics;
  public Dictionary<string, string[]> MetricsArgs => myMetrics;

  public MetricCollection(Dictionary<string, string[]> metrics)
  {
    myMetrics = metrics;
  }

  public MetricCollection(IReadOnlyCollection<string> metricCollection) :
    this(CounterCollectionParser.Parse(metricCollection))
  {
  }

  internal bool Contains(string meter, string instrument)
  {
    if (myMetrics.TryGetValue(meter, out var instruments))
    {
      // A null array selects every instrument of that meter: {"M": null} matches ("M", "any"),
      // while a meter absent from the map never matches.
      return instruments == null || instruments.Contains(instrument);
    }

    return false;
  }
}
