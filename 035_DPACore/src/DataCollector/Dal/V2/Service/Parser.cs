/*
 * Decodes one profiler session event into a reused buffer. After the header, fixed-layout events
 * are read as unaligned structs, while events with text read a size prefix via ReadSize and then
 * pull strings and numbers in wire order, each string limited by the bytes left in that size.
 * Unknown ids throw.
 */
using System;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider;

namespace DPA.Core.DataCollector.Dal.V2.Service
{
    public class Parser : IParser<OneEventBuffer>
    {
        public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
        {
            var systemData = contentReader.ReadUnaligned<SystemData>();
            buffer.SystemData = systemData;

			var eventId = (EventId) systemData.EventId;
			switch (eventId)
            {
				case EventId.StackWalk:
					buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
					break;

				case EventId.SessionStartId1:
					buffer.SessionStartId1 = contentReader.ReadUnaligned<SessionStartId1>();
					break;

				case EventId.SessionStartId11V1:
					buffer.SessionStartId11V1 = contentReader.ReadUnaligned<SessionStartId11V1>();
					break;

				case EventId.SessionInterruptedId2:
				{
					var size = contentReader.ReadSize();
					var sessionName = contentReader.ReadAnsiStringUntilNullOrEnd(size);
					var processId = contentReader.ReadUInt32();
					// Limits the second string by the size left after the first string and its
					// terminator; the 4 bytes of the process id are subtracted as well.
					var processName = contentReader.ReadAnsiStringUntilNullOrEnd(size - (sessionName.Length + 1) - 4);
					buffer.SessionInterruptedId2 =new SessionInterruptedId2(){SessionName = sessionName,ProcessId = processId,ProcessName = processName};
					break;
				}
				case EventId.SessionStopId3:
					buffer.SessionStopId3 = contentReader.ReadUnaligned<SessionStopId3>();
					break;

				case EventId.SessionStopId12V1:
					buffer.SessionStopId12V1 = contentReader.ReadUnaligned<SessionStopId12V1>();
					break;

				case EventId.MainThreadId4:
					buffer.MainThreadId4 = contentReader.ReadUnaligned<MainThreadId4>();
					break;

				case EventId.ThreadNameId5:
				{
					var size = contentReader.ReadSize();
					// Thread names are UTF-16 text bounded by the whole payload size.
					var name = contentReader.ReadUnicodeStringUntilNullOrEnd(size);
					buffer.ThreadNameId5 =new ThreadNameId5(){Name = name};
					break;
				}
				case EventId.ThreadRootId6:
					buffer.ThreadRootId6 = contentReader.ReadUnaligned<ThreadRootId6>();
					break;

				case EventId.LogReportId7:
				{
					var size = contentReader.ReadSize();
					// The severity byte is read first, which is why the message may use at most
					// size - 1 bytes.
					var severity = contentReader.ReadByte();
					var message = contentReader.ReadAnsiStringUntilNullOrEnd(size - 1);
					buffer.LogReportId7 =new LogReportId7(){Severity = severity,Message = message};
					break;
				}
				case EventId.LogReportId14V1:
				{
					var size = contentReader.ReadSize();
					var severity = contentReader.ReadByte();
					var message = contentReader.ReadAnsiStringUntilNullOrEnd(size - 1);
					// The error code follows the message, so it is read only after the message
					// string ends.
					var errorCode = contentReader.ReadUInt32();
					buffer.LogReportId14V1 =new LogReportId14V1(){Severity = severity,Message = message,ErrorCode = errorCode};
					break;
				}
				case EventId.LostEventsBeginId8:
				{
					var size = contentReader.ReadSize();
					// The 8-byte count is read before the session name and the 8-byte tick after
					// it; the name's limit is taken as size - 2.
					var number = contentReader.ReadUInt64();
					var sessionName = contentReader.ReadAnsiStringUntilNullOrEnd(size - 2);
					var tick = contentReader.ReadUInt64();
					buffer.LostEventsBeginId8 =new LostEventsBeginId8(){Number = number,SessionName = sessionName,Tick = tick};
					break;
				}
				case EventId.LostEventsEndId9:
				{
					var size = contentReader.ReadSize();
					// Same layout as the begin event: count, session name, tick.
					var number = contentReader.ReadUInt64();
					var sessionName = contentReader.ReadAnsiStringUntilNullOrEnd(size - 2);
					var tick = contentReader.ReadUInt64();
					buffer.LostEventsEndId9 =new LostEventsEndId9(){Number = number,SessionName = sessionName,Tick = tick};
					break;
				}
				case EventId.ProviderInUseId10:
				{
					var size = contentReader.ReadSize();
					// Each later string's limit drops by the 4-byte process id and every earlier
					// string plus its terminator; for example, size 40 and a 3-character provider
					// name give the session name a limit of 40 - 4 - 4 = 32.
					var providerName = contentReader.ReadAnsiStringUntilNullOrEnd(size);
					var processId = contentReader.ReadUInt32();
					var sessionName = contentReader.ReadAnsiStringUntilNullOrEnd(size - 4 - (providerName.Length + 1));
					// Continuing the example, a 5-character session name leaves the process name a
					// limit of 32 - 6 = 26.
					var processName = contentReader.ReadAnsiStringUntilNullOrEnd(size - 4 - (providerName.Length + 1) - (sessionName.Length + 1));
					buffer.ProviderInUseId10 =new ProviderInUseId10(){ProviderName = providerName,ProcessId = processId,SessionName = sessionName,ProcessName = processName};
					break;
				}
				default:
					// An id not handled above throws after only the header was read.
					throw new ArgumentOutOfRangeException();
			}
        }
    }
}
