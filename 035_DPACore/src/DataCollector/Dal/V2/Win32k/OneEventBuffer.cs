/*
 * Holds one parsed Win32k event: the header plus fields for the input-processing and message-check
 * delay events, of which only the one matching EventId is current.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_Win32k.V16;


namespace DPA.Core.DataCollector.Dal.V2.Win32k
{
	public class OneEventBuffer : BufferBase
	{
		public InputProcessDelayId1 InputProcessDelayId1;
		public MessageCheckDelayId2 MessageCheckDelayId2;

		public new EventId EventId => (EventId) SystemData.EventId;
	}
}
