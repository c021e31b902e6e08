/*
 * Decodes one metrics event into a reused buffer. After the header, each of the four
 * published-value kinds reads a size prefix and then six UTF-16 strings in turn, shrinking the
 * remaining size after each so the next read cannot pass the payload. The four cases differ only
 * in the name of the sixth field; StackWalk is a fixed struct and unknown ids throw.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.System_Diagnostics_Metrics.V16;

namespace DPA.Core.DataCollector.Dal.V2.SystemDiagnosticsMetrics
{
    public class Parser : IParser<OneEventBuffer>
    {
        public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
        {
            buffer.SystemData = contentReader.ReadUnaligned<SystemData>();
			// Taken from the header just read, so the header must precede the switch.
			var eventId = buffer.EventId;


			switch (eventId)
            {
				case EventId.StackWalk:
					buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
					break;

				case EventId.CounterRateValuePublishedId1:
				{
					// ReadSize may consume 2 or 6 bytes, depending on whether the 16-bit prefix is
					// zero.
					var size = contentReader.ReadSize();
					var sessionId = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					// Each UTF-16 character and the terminator take two bytes, so a size of 100
					// and a session id of "ab" leave 100 - (2 + 1) * 2 = 94 bytes.
					size -= (sessionId.Length + 1) * 2;
					var meterName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (meterName.Length + 1) * 2;
					// Strings are laid out in this fixed order: session id, meter, instrument,
					// unit, tags, then the value field.
					var instrumentName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (instrumentName.Length + 1) * 2;
					var unit = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (unit.Length + 1) * 2;
					var tags = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (tags.Length + 1) * 2;
					// For counters the sixth string carries the rate, kept as text rather than
					// parsed to a number.
					var rate = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (rate.Length + 1) * 2;
					buffer.CounterRateValuePublishedId1 =new CounterRateValuePublishedId1(){sessionId = sessionId,meterName = meterName,instrumentName = instrumentName,unit = unit,tags = tags,rate = rate};
					break;
				}
				case EventId.GaugeValuePublishedId2:
				{
					// Same size bookkeeping as the counter case: two bytes per character plus a
					// two-byte terminator per string.
					var size = contentReader.ReadSize();
					var sessionId = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (sessionId.Length + 1) * 2;
					var meterName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (meterName.Length + 1) * 2;
					var instrumentName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (instrumentName.Length + 1) * 2;
					var unit = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (unit.Length + 1) * 2;
					var tags = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (tags.Length + 1) * 2;
					// For gauges the sixth string is the last value, again as text.
					var lastValue = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (lastValue.Length + 1) * 2;
					buffer.GaugeValuePublishedId2 =new GaugeValuePublishedId2(){sessionId = sessionId,meterName = meterName,instrumentName = instrumentName,unit = unit,tags = tags,lastValue = lastValue};
					break;
				}
				case EventId.HistogramValuePublishedId3:
				{
					var size = contentReader.ReadSize();
					var sessionId = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (sessionId.Length + 1) * 2;
					var meterName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (meterName.Length + 1) * 2;
					var instrumentName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (instrumentName.Length + 1) * 2;
					var unit = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (unit.Length + 1) * 2;
					var tags = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (tags.Length + 1) * 2;
					// For histograms the sixth string holds the quantiles as one text field.
					var quantiles = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (quantiles.Length + 1) * 2;
					buffer.HistogramValuePublishedId3 =new HistogramValuePublishedId3(){sessionId = sessionId,meterName = meterName,instrumentName = instrumentName,unit = unit,tags = tags,quantiles = quantiles};
					break;
				}
				case EventId.UpDownCounterRateValuePublishedId4V1:
				{
					var size = contentReader.ReadSize();
					var sessionId = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (sessionId.Length + 1) * 2;
					var meterName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (meterName.Length + 1) * 2;
					var instrumentName = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (instrumentName.Length + 1) * 2;
					var unit = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (unit.Length + 1) * 2;
					var tags = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (tags.Length + 1) * 2;
					// For up-down counters the sixth string is the value.
					var value = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					size -= (value.Length + 1) * 2;
					buffer.UpDownCounterRateValuePublishedId4V1 =new UpDownCounterRateValuePublishedId4V1(){sessionId = sessionId,meterName = meterName,instrumentName = instrumentName,unit = unit,tags = tags,value = value};
					break;
				}
				default:
					// Any other id throws once the header has been consumed.
					throw new ArgumentOutOfRangeException();
			}
        }
    }
}
