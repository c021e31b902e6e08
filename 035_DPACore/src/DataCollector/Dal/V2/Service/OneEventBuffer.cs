/*
 * Holds one parsed profiler session event: the header plus a field for each session, thread, log,
 * lost-event and provider event kind. A parser overwrites only the field matching EventId, so the
 * others keep values from earlier events.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider;


namespace DPA.Core.DataCollector.Dal.V2.Service
{
	public class OneEventBuffer : BufferBase
	{
		public SessionStartId1 SessionStartId1;
		public SessionStartId11V1 SessionStartId11V1;
		public SessionInterruptedId2 SessionInterruptedId2;
		public SessionStopId3 SessionStopId3;
		public SessionStopId12V1 SessionStopId12V1;
		public MainThreadId4 MainThreadId4;
		public ThreadNameId5 ThreadNameId5;
		public ThreadRootId6 ThreadRootId6;
		public LogReportId7 LogReportId7;
		public LogReportId14V1 LogReportId14V1;
		public LostEventsBeginId8 LostEventsBeginId8;
		public LostEventsEndId9 LostEventsEndId9;
		public ProviderInUseId10 ProviderInUseId10;

		public new EventId EventId => (EventId) SystemData.EventId;
	}
}
