/*
 * Decodes .NET runtime events from a binary stream into a reusable buffer: garbage collection,
 * allocation ticks, method load and JIT, IL-to-native maps, exceptions, contention and debug IPC.
 * Parser.ProcessEvent reads the SystemData header first and switches on the low byte of its event
 * id. Fixed-layout payloads are read as whole structs. Allocation tick V2, IL-to-native map and
 * exception records are read field by field because they hold strings or arrays, and contention
 * uses a layout chosen by pointer size. Each call overwrites only the buffer field for the event
 * just decoded.
 */
using System;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal.V2.DotNetRuntime
{
  /// <summary>
  /// There is one field per payload type. ProcessEvent fills only the one for the current event, so
  /// the others still hold earlier values and should be read only after checking EventId.
  /// </summary>
  public class OneEventBuffer : BufferBase
  {
    /// <summary>
    /// The header's event id is cut to its low byte before conversion, and that byte drives the
    /// switch in ProcessEvent.
    /// </summary>
    public EventId EventId => (EventId) (byte) SystemData.EventId;

    public GarbageCollectionStartId1V1 GarbageCollectionStartId1V1;
    public GarbageCollectionGCAllocationTickId6 GarbageCollectionGCAllocationTickId6;
    public GarbageCollectionGCAllocationTickId21V1 GarbageCollectionGCAllocationTickId21V1;
    public GarbageCollectionGCAllocationTickId22V2 GarbageCollectionGCAllocationTickId22V2;
    public CLRMethodMethodLoadVerboseId13 CLRMethodMethodLoadVerboseId13;
    public CLRMethodMethodJittingStartedId14 CLRMethodMethodJittingStartedId14;
    public CLRMethodMethodILToNativeMapId15 CLRMethodMethodILToNativeMapId15;
    public CLRMethodMethodILToNativeMapId16V1 CLRMethodMethodILToNativeMapId16V1;
    public GarbageCollectionStopId2 GarbageCollectionStopId2;
    public DebugIPCEvent_StartId23 DebugIPCEvent_StartId23;
    public DebugIPCEvent_StopId24 DebugIPCEvent_StopId24;
    public GarbageCollectionGCHeapStatsId18 GarbageCollectionGCHeapStatsId18;
    public GarbageCollectionGCHeapStatsId19V1 GarbageCollectionGCHeapStatsId19V1;
    public GarbageCollectionGCHeapStatsId20V2 GarbageCollectionGCHeapStatsId20V2;
    public ExceptionStartId9V1 ExceptionStartId9V1;
    public ContentionStartId17V2 ContentionStartId17V2;
    public GarbageCollectionGCSuspendEEBeginId4 GarbageCollectionGCSuspendEEBeginId4;
    public GarbageCollectionGCSuspendEEBeginId5V1 GarbageCollectionGCSuspendEEBeginId5V1;
  }


  public class Parser : IParser<OneEventBuffer>
  {
    public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
    {
      // This is read before anything else, and each case that reads more expects the stream to be
      // positioned just after this header.
      buffer.SystemData = contentReader.ReadUnaligned<SystemData>();

      switch (buffer.EventId)
      {

        case EventId.StackWalk:
          buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
          break;

        
        case EventId.GarbageCollectionStartId1V1:
          buffer.GarbageCollectionStartId1V1 = contentReader.ReadUnaligned<GarbageCollectionStartId1V1>();
          break;


        case EventId.GarbageCollectionGCAllocationTickId6:
          buffer.GarbageCollectionGCAllocationTickId6 = contentReader.ReadUnaligned<GarbageCollectionGCAllocationTickId6>();
          break;


        case EventId.GarbageCollectionGCAllocationTickId21V1:
          buffer.GarbageCollectionGCAllocationTickId21V1 = contentReader.ReadUnaligned<GarbageCollectionGCAllocationTickId21V1>();
          break;


        case EventId.GarbageCollectionGCAllocationTickId22V2:
          {
            // This record starts with a 1-byte type-id width, read before the size prefix. That
            // width decides how TypeID is read and how many bytes are left for the type name.
            var TypeSize = contentReader.ReadUnaligned<byte>();
            var EventDataLength = StreamContentReaderEx.ReadSize(contentReader);
            var AllocationAmount = contentReader.ReadUnaligned<UInt32>();
            var AllocationKind = contentReader.ReadUnaligned<UInt32>();
            var ClrInstanceID = contentReader.ReadUnaligned<UInt16>();
            // A width of 4 reads a 32-bit id, and any other width reads 64 bits. Either way the
            // result is held as a UInt64.
            var TypeID = TypeSize == 4 ? contentReader.ReadUnaligned<UInt32>() : contentReader.ReadUnaligned<UInt64>();
            // The name gets what remains after the fixed fields (4 + 4 + 2 = 10 bytes) and the
            // type id. For example, an EventDataLength of 40 with a TypeSize of 8 gives a limit of
            // 40 - 10 - 8 = 22 bytes.
            var TypeName = contentReader.ReadUnicodeStringUntilNullOrEnd(EventDataLength - (4 + 4 + 2) - TypeSize);

            buffer.GarbageCollectionGCAllocationTickId22V2 = new GarbageCollectionGCAllocationTickId22V2
            {
              AllocationAmount = AllocationAmount,
              AllocationKind = AllocationKind,
              ClrInstanceID = ClrInstanceID,
              TypeID = TypeID,
              TypeName = TypeName
            };
          }
          break;


        case EventId.CLRMethodMethodLoadVerboseId13:
          buffer.CLRMethodMethodLoadVerboseId13 = contentReader.ReadUnaligned<CLRMethodMethodLoadVerboseId13>();
          break;


        case EventId.CLRMethodMethodJittingStartedId14:
          buffer.CLRMethodMethodJittingStartedId14 = contentReader.ReadUnaligned<CLRMethodMethodJittingStartedId14>();
          break;


        case EventId.CLRMethodMethodILToNativeMapId15:
          {
            // The size prefix is only skipped. The fixed fields come first: an 8-byte method id,
            // an 8-byte ReJIT id, a 1-byte extent and a 2-byte count, 19 bytes in all.
            StreamContentReaderEx.ReadSize(contentReader);
  
            var methodID = contentReader.ReadUnaligned<UInt64>();
            var reJITID = contentReader.ReadUnaligned<UInt64>();
            var methodExtent = contentReader.ReadUnaligned<byte>();
            var countOfMapEntries = contentReader.ReadUnaligned<UInt16>();
  
            // IL offsets and native offsets are two lists in a row, not pairs. For 5 entries that
            // is 20 bytes of IL offsets, then 20 bytes of native offsets, then the 2-byte CLR
            // instance id. A zero count leaves both arrays empty.
            var iLOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              iLOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var nativeOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              nativeOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var clrInstanceID = contentReader.ReadUnaligned<UInt16>();
  
            buffer.CLRMethodMethodILToNativeMapId15 = new CLRMethodMethodILToNativeMapId15
            {
              MethodID = methodID,
              ReJITID = reJITID,
              MethodExtent = methodExtent,
              CountOfMapEntries = countOfMapEntries,
              ILOffsets = iLOffsets,
              NativeOffsets = nativeOffsets,
              ClrInstanceID = clrInstanceID
            };
          }
          break;


        case EventId.CLRMethodMethodILToNativeMapId16V1:
          {
            StreamContentReaderEx.ReadSize(contentReader);
  
            var methodID = contentReader.ReadUnaligned<UInt64>();
            var reJITID = contentReader.ReadUnaligned<UInt64>();
            var methodExtent = contentReader.ReadUnaligned<byte>();
            var countOfMapEntries = contentReader.ReadUnaligned<UInt16>();
  
            var iLOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              iLOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var nativeOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              nativeOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var clrInstanceID = contentReader.ReadUnaligned<UInt16>();
            // Id16V1 repeats the Id15 layout and adds this 8-byte IL version id at the end.
            var iLVersionID = contentReader.ReadUnaligned<UInt64>();
  
            buffer.CLRMethodMethodILToNativeMapId16V1 = new CLRMethodMethodILToNativeMapId16V1
            {
              MethodID = methodID,
              ReJITID = reJITID,
              MethodExtent = methodExtent,
              CountOfMapEntries = countOfMapEntries,
              ILOffsets = iLOffsets,
              NativeOffsets = nativeOffsets,
              ClrInstanceID = clrInstanceID,
              ILVersionID = iLVersionID
            };
          }
          break;


        case EventId.GarbageCollectionStopId2:
          buffer.GarbageCollectionStopId2 = contentReader.ReadUnaligned<GarbageCollectionStopId2>();
          break;


        case EventId.DebugIPCEvent_StartId23:
          buffer.DebugIPCEvent_StartId23 = contentReader.ReadUnaligned<DebugIPCEvent_StartId23>();
          break;


        case EventId.DebugIPCEvent_StopId24:
          buffer.DebugIPCEvent_StopId24 = contentReader.ReadUnaligned<DebugIPCEvent_StopId24>();
          break;


        case EventId.GarbageCollectionGCHeapStatsId18:
          buffer.GarbageCollectionGCHeapStatsId18 = contentReader.ReadUnaligned<GarbageCollectionGCHeapStatsId18>();
          break;


        case EventId.GarbageCollectionGCHeapStatsId19V1:
          buffer.GarbageCollectionGCHeapStatsId19V1 = contentReader.ReadUnaligned<GarbageCollectionGCHeapStatsId19V1>();
          break;


        case EventId.GarbageCollectionGCHeapStatsId20V2:
          buffer.GarbageCollectionGCHeapStatsId20V2 = contentReader.ReadUnaligned<GarbageCollectionGCHeapStatsId20V2>();
          break;


        case EventId.ExceptionStartId9V1:
          {
            // The payload size bounds both strings. The exception type may use the whole payload,
            // and the message gets what remains after it.
            var eventDataLength = StreamContentReaderEx.ReadSize(contentReader);

            var exceptionType = contentReader.ReadUnicodeStringUntilNullOrEnd(eventDataLength);
            // The type's UTF-16 characters and a 2-byte terminator are subtracted. A 16-character
            // type uses (16 + 1) * 2 = 34 bytes, so a 100-byte payload leaves 66 bytes for the
            // message.
            var exceptionMessage = contentReader.ReadUnicodeStringUntilNullOrEnd(eventDataLength - (exceptionType.Length + 1) * 2);

            buffer.ExceptionStartId9V1 = new ExceptionStartId9V1
            {
              ExceptionType = exceptionType,
              ExceptionMessage = exceptionMessage
            };
          }
          break;


        case EventId.ContentionStartId17V2:
          {
            // A 1-byte pointer size comes before the payload and chooses between the 32-bit and
            // 64-bit layouts.
            byte pointerSize = contentReader.ReadUnaligned<byte>();
            if (pointerSize == 4)
            {
              var start = contentReader.ReadUnaligned<ContentionStartId17V2PTR32>();
              // The 32-bit layout is converted so the buffer field holds the 64-bit type whatever
              // the source width.
              buffer.ContentionStartId17V2 = ContentionStartId17V2PTR32.ToPTR64(start);
            }
            else
            {
              // Any width other than 4, not only 8, is read with the 64-bit layout.
              buffer.ContentionStartId17V2 = contentReader.ReadUnaligned<ContentionStartId17V2>();
            }
          }
          break;


        case EventId.GarbageCollectionGCSuspendEEBeginId4:
          buffer.GarbageCollectionGCSuspendEEBeginId4 = contentReader.ReadUnaligned<GarbageCollectionGCSuspendEEBeginId4>();
          break;


        case EventId.GarbageCollectionGCSuspendEEBeginId5V1:
          buffer.GarbageCollectionGCSuspendEEBeginId5V1 = contentReader.ReadUnaligned<GarbageCollectionGCSuspendEEBeginId5V1>();
          break;


        // For these ids nothing past the header is read, and no payload field in the buffer
        // changes.
        case EventId.GarbageCollectionGCRestartEEEndId3V1:
        case EventId.GarbageCollectionGCFinalizersBeginId8V1:
        case EventId.ContentionStartId10V1:
        case EventId.AppDomainResourceManagementThreadCreatedId11:
        case EventId.ContentionStopId12:
          break;


        // An id not listed above throws instead of being skipped. A new event therefore needs a
        // case here and, if it has a payload, a field in OneEventBuffer.
        default:
          throw new ArgumentOutOfRangeException();

      }
    }
  }
}
