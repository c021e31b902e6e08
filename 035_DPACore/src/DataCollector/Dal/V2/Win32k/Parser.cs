/*
 * Decodes one Win32k event into a reused buffer: the header is read first and its id selects one
 * of the three fixed-size structs to read unaligned into the matching field.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_Win32k.V16;

namespace DPA.Core.DataCollector.Dal.V2.Win32k
{
    public class Parser : IParser<OneEventBuffer>
    {
        public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
        {
            buffer.SystemData = contentReader.ReadUnaligned<SystemData>();


            switch (buffer.EventId)
            {
				case EventId.StackWalk:
					buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
					break;

				case EventId.InputProcessDelayId1:
					buffer.InputProcessDelayId1 = contentReader.ReadUnaligned<InputProcessDelayId1>();
					break;

				case EventId.MessageCheckDelayId2:
					buffer.MessageCheckDelayId2 = contentReader.ReadUnaligned<MessageCheckDelayId2>();
					break;
				// Any other id throws after only the header was read, leaving its payload
				// unconsumed.
				default:
					throw new ArgumentOutOfRangeException();
			}
        }
    }
}
