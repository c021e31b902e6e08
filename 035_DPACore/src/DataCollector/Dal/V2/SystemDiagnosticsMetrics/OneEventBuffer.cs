/*
 * Holds one parsed metrics event: the header plus a field per published counter, gauge, histogram
 * and up-down counter value; only the field matching EventId reflects the latest parse.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.System_Diagnostics_Metrics.V16;


namespace DPA.Core.DataCollector.Dal.V2.SystemDiagnosticsMetrics
{
	public class OneEventBuffer : BufferBase
	{
		public CounterRateValuePublishedId1 CounterRateValuePublishedId1;
		public GaugeValuePublishedId2 GaugeValuePublishedId2;
		public HistogramValuePublishedId3 HistogramValuePublishedId3;
		public UpDownCounterRateValuePublishedId4V1 UpDownCounterRateValuePublishedId4V1;

		public new EventId EventId => (EventId) SystemData.EventId;
	}
}
