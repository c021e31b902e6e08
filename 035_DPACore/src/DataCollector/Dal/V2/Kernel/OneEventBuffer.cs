/*
 * Holds one parsed kernel event for a parser to fill: the header plus a field per thread event
 * kind; only the field matching EventId is current, others keep older payloads.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.MSNT_SystemTrace.V16;


namespace DPA.Core.DataCollector.Dal.V2.Kernel
{
	public class OneEventBuffer : BufferBase
	{
		public ThreadDCStartId68V3 ThreadDCStartId68V3;
		public ThreadEndId73V3 ThreadEndId73V3;
		public ThreadStartId78V3 ThreadStartId78V3;
		public ThreadCSwitchId83V4 ThreadCSwitchId83V4;
		public ThreadReadyThreadId84V2 ThreadReadyThreadId84V2;

		public new EventId EventId => (EventId) SystemData.EventId;
	}
}
