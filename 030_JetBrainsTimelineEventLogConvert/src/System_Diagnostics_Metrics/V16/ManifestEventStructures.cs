namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.System_Diagnostics_Metrics.V16
{
  /// <summary>
  /// The events of the runtime's metrics provider that the converted stream carries; the number in
  /// each name is the stored id.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    CounterRateValuePublishedId1 = 1,
    GaugeValuePublishedId2 = 2,
    HistogramValuePublishedId3 = 3,
    UpDownCounterRateValuePublishedId4V1 = 4
  }

  /// <summary>
  /// The payloads are strings as the provider writes them, numbers included.
  /// </summary>
  public struct CounterRateValuePublishedId1
  {
    public string sessionId;
    public string meterName;
    public string instrumentName;
    public string unit;
    public string tags;
    public string rate;
  }

  public struct GaugeValuePublishedId2
  {
    public string sessionId;
    public string meterName;
    public string instrumentName;
    public string unit;
    public string tags;
    public string lastValue;
  }

  public struct HistogramValuePublishedId3
  {
    public string sessionId;
    public string meterName;
    public string instrumentName;
    public string unit;
    public string tags;
    public string quantiles;
  }

  public struct UpDownCounterRateValuePublishedId4V1
  {
    public string sessionId;
    public string meterName;
    public string instrumentName;
    public string unit;
    public string tags;
    public string value;
  }
}
