/*
 * Turns published metric events (counter rates, gauges, histograms and up-down counters) into
 * named counters on the monitoring session data container. Every handler first drops events whose
 * meter or instrument is null or disabled in the configuration, then parses the text value with
 * invariant-culture rules. Counter rates are accumulated per meter, instrument and tags in a
 * dictionary that lives as long as the handler, so the published value is a running total. Gauge
 * and up-down values are published as they arrive. Histograms yield three percentile counters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.Session;
using DPA.Monitoring.Counters;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services.EventHandlers
{
  public sealed class MetricEventHandler
  {
    public MetricEventHandler(IMonitoringSessionDataContainer sessionDataContainer, IClrEvents source,
      CounterProducerConfiguration config, JetBrains.Lifetimes.Lifetime lifetime)
    {
      // Both fields are assigned before any subscription is made, so the handlers always find them
      // set.
      myConfig = config;
      mySessionDataContainer = sessionDataContainer;

      // Subscriptions end with the supplied lifetime; after that no handler in this class is
      // called.
      source.OnCounterRateValuePublished.Advise(lifetime, OnCounterRateValuePublished);
      source.OnGaugeValuePublished.Advise(lifetime, OnGaugeValuePublished);
      source.OnHistogramValuePublished.Advise(lifetime, OnHistogramValuePublished);
      source.OnUpDownCounterRateValuePublished.Advise(lifetime, OnUpDownCounterRateValuePublished);
    }

    private void OnCounterRateValuePublished(CounterRateValuePublished counterRateValuePublished)
    {
      ourLogger.Trace($@"CounterRateValuePublished: {counterRateValuePublished}");

      if (!IsMetricEnabled(counterRateValuePublished.MeterName, counterRateValuePublished.InstrumentName))
      {
        ourLogger.Trace("Filtered");
        return;
      }

      // Invariant culture means '.' is the decimal point and ',' the thousands separator, so
      // "1,234.5" parses as 1234.5. Text that still fails (empty or null included) is skipped and
      // no counter is set.
      if (!double.TryParse(counterRateValuePublished.Rate,
            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
            NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
            CultureInfo.InvariantCulture, out double value))
      {
        ourLogger.Trace("Not parsed");
        return;
      }

      // The unit is not part of the key, so events that differ only in unit add into the same
      // total.
      var key = $@"{counterRateValuePublished.MeterName}.{counterRateValuePublished.InstrumentName}.{counterRateValuePublished.Tags}";
      // A missing key counts as 0. Rates of 1.5 and then 2.25 for one key publish 1.5 and then
      // 3.75.
      var sum = myRateCounterValues.GetValueOrDefault(key, 0) + value;
      myRateCounterValues[key] = sum;

      var counter = new Counter(counterRateValuePublished.MeterName,
        MergeNameWithTagsAndUnits(counterRateValuePublished.InstrumentName, counterRateValuePublished.Tags, counterRateValuePublished.Unit),
        Math.Round(sum, 2));
      mySessionDataContainer.SetCounter(counter);
    }

    private void OnGaugeValuePublished(GaugeValuePublished gaugeValuePublished)
    {
      ourLogger.Trace($@"GaugeValuePublished: {gaugeValuePublished}");

      if (!IsMetricEnabled(gaugeValuePublished.MeterName, gaugeValuePublished.InstrumentName))
      {
        ourLogger.Trace("Filtered");
        return;
      }

      // A gauge publishes its last value as is, with no accumulation, so each event replaces the
      // previous reading.
      if (!double.TryParse(gaugeValuePublished.LastValue,
            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
            NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
            CultureInfo.InvariantCulture, out double value))
      {
        ourLogger.Trace("Not parsed");
        return;
      }

      var counter = new Counter(gaugeValuePublished.MeterName,
        MergeNameWithTagsAndUnits(gaugeValuePublished.InstrumentName, gaugeValuePublished.Tags, gaugeValuePublished.Unit),
        Math.Round(value, 2));
      mySessionDataContainer.SetCounter(counter);
    }

    private void OnHistogramValuePublished(HistogramValuePublished histogramValuePublished)
    {
      ourLogger.Trace($@"HistogramValuePublished: {histogramValuePublished}");

      if (!IsMetricEnabled(histogramValuePublished.MeterName, histogramValuePublished.InstrumentName))
      {
        ourLogger.Trace("Filtered");
        return;
      }

      // Null or empty quantile text is skipped before parsing, so ParseQuantiles only ever
      // receives non-empty text.
      if (string.IsNullOrEmpty(histogramValuePublished.Quantiles))
      {
        ourLogger.Trace("Not parsed");
        return;
      }

      // The published tags are not used here; each percentile counter gets a fixed "Percentile=NN"
      // tag instead, so one event sets three counters, e.g. "req (Percentile=95, ms)".
      var quantiles = ParseQuantiles(histogramValuePublished.Quantiles.AsSpan());
      var counter = new Counter(histogramValuePublished.MeterName,
        MergeNameWithTagsAndUnits(histogramValuePublished.InstrumentName, @"Percentile=50", histogramValuePublished.Unit),
        Math.Round(quantiles.Value50, 2));
      mySessionDataContainer.SetCounter(counter);

      counter = new Counter(histogramValuePublished.MeterName,
        MergeNameWithTagsAndUnits(histogramValuePublished.InstrumentName, @"Percentile=95", histogramValuePublished.Unit),
        Math.Round(quantiles.Value95, 2));
      mySessionDataContainer.SetCounter(counter);

      counter = new Counter(histogramValuePublished.MeterName,
        MergeNameWithTagsAndUnits(histogramValuePublished.InstrumentName, @"Percentile=99", histogramValuePublished.Unit),
        Math.Round(quantiles.Value99, 2));
      mySessionDataContainer.SetCounter(counter);
    }

    private void OnUpDownCounterRateValuePublished(UpDownCounterRateValuePublished upDownCounterRateValuePublished)
    {
      ourLogger.Trace($@"UpDownCounterRateValuePublished: {upDownCounterRateValuePublished}");

      if (!IsMetricEnabled(upDownCounterRateValuePublished.MeterName, upDownCounterRateValuePublished.InstrumentName))
      {
        ourLogger.Trace("Filtered");
        return;
      }

      // Up-down values are also published directly, without the running sum used for counter
      // rates.
      if (!double.TryParse(upDownCounterRateValuePublished.Value,
            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
            NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
            CultureInfo.InvariantCulture, out double value))
      {
        ourLogger.Trace("Not parsed");
        return;
      }

      var counter = new Counter(upDownCounterRateValuePublished.MeterName,
        MergeNameWithTagsAndUnits(upDownCounterRateValuePublished.InstrumentName, upDownCounterRateValuePublished.Tags,
          upDownCounterRateValuePublished.Unit),
        Math.Round(value, 2));
      mySessionDataContainer.SetCounter(counter);
    }

    /// <summary>
    /// Reads three ';'-separated pairs by position, taking the first as the 50th, the second as the
    /// 95th and the rest as the 99th percentile. The name before each '=' is ignored, so "p50=1.5;
    /// p95=2; p99=3" gives 1.5, 2 and 3.
    /// </summary>
    private static Quantiles ParseQuantiles(ReadOnlySpan<char> quantiles)
    {
      var index = quantiles.IndexOf(';');
      double value50 = ParsePair(quantiles.Slice(0, index).Trim());

      quantiles = quantiles.Slice(index + 1);
      index = quantiles.IndexOf(';');
      double value95 = ParsePair(quantiles.Slice(0, index).Trim());

      quantiles = quantiles.Slice(index + 1);
      double value99 = ParsePair(quantiles);

      return new Quantiles(value50, value95, value99);
    }

    /// <summary>
    /// Takes the text after the first '=' (the whole pair if there is none) and returns 0 when it
    /// does not parse, so one bad pair zeroes only its own percentile.
    /// </summary>
    private static double ParsePair(ReadOnlySpan<char> pair)
    {
      var index = pair.IndexOf('=');
      var value = pair.Slice(index + 1).Trim();
      return double.TryParse(value.ToString(),
               NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
               NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
               CultureInfo.InvariantCulture, out double result)
        ? result
        : 0;
    }

    /// <summary>
    /// With empty tags and unit the bare instrument name is returned; otherwise the extra text is
    /// appended in parentheses.
    /// </summary>
    private static string MergeNameWithTagsAndUnits(string name, string tagsAndUnits) =>
      !string.IsNullOrEmpty(tagsAndUnits)
        ? $@"{name} ({tagsAndUnits})"
        : name;

    private static string MergeNameWithTagsAndUnits(string name, string tags, string unit) => MergeNameWithTagsAndUnits(name, MergeTagsWithUnits(tags, unit));

    /// <summary>
    /// Joins tags and unit with ", ", or returns whichever one is non-empty. Tags "host=a" and unit
    /// "ms" give "host=a, ms", so the name becomes "req (host=a, ms)".
    /// </summary>
    private static string MergeTagsWithUnits(string tags, string unit) =>
      !string.IsNullOrEmpty(tags)
        ? !string.IsNullOrEmpty(unit)
          ? $@"{tags}, {unit}"
          : tags
        : unit;

    /// <summary>
    /// Null names are treated as disabled, so the configuration is never asked about them.
    /// </summary>
    private bool IsMetricEnabled(string meterName, string instrumentName) => meterName != null && instrumentName != null && myConfig.IsMetricEnabled(meterName, instrumentName);

    private readonly record struct Quantiles(double Value50, double Value95, double Value99);

    private static readonly ILogger ourLogger = Logger.GetLogger<MetricEventHandler>();

    private readonly CounterProducerConfiguration myConfig;
    private readonly IMonitoringSessionDataContainer mySessionDataContainer;
    /// <summary>
    /// Running totals per "meter.instrument.tags" key. Entries are never removed, so a total keeps
    /// growing for the handler's lifetime.
    /// </summary>
    private readonly Dictionary<string, double> myRateCounterValues = [];
  }
}
