/*
 * Decodes one kernel event at the reader's position into a reused buffer: the fixed header is read
 * first, and its event id chooses which fixed-size payload struct is read unaligned into the
 * matching buffer field.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.MSNT_SystemTrace.V16;

namespace DPA.Core.DataCollector.Dal.V2.Kernel
{
    public class Parser : IParser<OneEventBuffer>
    {
        public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
        {
            // The header must be consumed before the switch, since EventId is derived from it and
            // the payload follows it directly.
            buffer.SystemData = contentReader.ReadUnaligned<SystemData>();


            switch (buffer.EventId)
            {
				case EventId.StackWalk:
					buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
					break;

				case EventId.ThreadDCStartId68V3:
					buffer.ThreadDCStartId68V3 = contentReader.ReadUnaligned<ThreadDCStartId68V3>();
					break;

				case EventId.ThreadEndId73V3:
					buffer.ThreadEndId73V3 = contentReader.ReadUnaligned<ThreadEndId73V3>();
					break;

				case EventId.ThreadStartId78V3:
					buffer.ThreadStartId78V3 = contentReader.ReadUnaligned<ThreadStartId78V3>();
					break;

				case EventId.ThreadCSwitchId83V4:
					buffer.ThreadCSwitchId83V4 = contentReader.ReadUnaligned<ThreadCSwitchId83V4>();
					break;

				case EventId.ThreadReadyThreadId84V2:
					buffer.ThreadReadyThreadId84V2 = contentReader.ReadUnaligned<ThreadReadyThreadId84V2>();
					break;
				// An id outside the handled set throws after only the header was consumed; the
				// sample-event case below is still matched, since case order does not matter in a
				// switch.
				default:
					throw new ArgumentOutOfRangeException();

				// Sample events (id 49) carry no payload read here, so only the header is
				// consumed.
				case EventId.PerfInfoSampleProfId49V2:
					break;
			}
        }
    }
}
