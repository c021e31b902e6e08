/*
 * Decodes .NET rundown method events from a binary stream into a reusable buffer.
 * Parser.ProcessEvent first reads the fixed SystemData header, and its event id chooses how the
 * rest of the record is read. Fixed-layout payloads are read as whole structs. IL-to-native map
 * records hold variable-length offset arrays, so they are read field by field. Each call
 * overwrites only the buffer field for the event just read.
 */
using System;
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntimeRundown.V16;
using JetBrains.Common.Util.MemoryMappedStorage;

namespace DPA.Core.DataCollector.Dal.V2.DotNetRundown
{
  /// <summary>
  /// The buffer is reused across calls. ProcessEvent assigns only the field that matches the
  /// current event, so the other payload fields keep whatever an earlier event left in them. Check
  /// EventId before reading any of them.
  /// </summary>
  public class OneEventBuffer : BufferBase
  {
    /// <summary>
    /// Only the low byte of the header's event id is kept, and that byte selects the case in
    /// ProcessEvent.
    /// </summary>
    public EventId EventId => (EventId) (byte) SystemData.EventId;

    public CLRMethodRundownMethodDCStartVerboseId3 CLRMethodRundownMethodDCStartVerboseId3;
    public CLRMethodRundownMethodDCStartILToNativeMapId1 CLRMethodRundownMethodDCStartILToNativeMapId1;
    public CLRMethodRundownMethodDCStartILToNativeMapId2V1 CLRMethodRundownMethodDCStartILToNativeMapId2V1;
  }
  
  
  public class Parser : IParser<OneEventBuffer>
  {
    public void ProcessEvent(IStreamContentReader contentReader, OneEventBuffer buffer)
    {
      // The header is read first, and each case that reads more expects the stream to sit just
      // after it.
      buffer.SystemData = contentReader.ReadUnaligned<SystemData>();

      switch (buffer.EventId)
      {

        case EventId.StackWalk:
          buffer.StackWalk = contentReader.ReadUnaligned<StackWalk>();
          break;

        
        case EventId.CLRMethodRundownMethodDCStartVerboseId3:
          buffer.CLRMethodRundownMethodDCStartVerboseId3 = contentReader.ReadUnaligned<CLRMethodRundownMethodDCStartVerboseId3>();
          break;


        case EventId.CLRMethodRundownMethodDCStartILToNativeMapId1:
          {
            // The size prefix is read only to step past it. The fields then follow in order: an
            // 8-byte method id, an 8-byte ReJIT id, a 1-byte extent and a 2-byte entry count, 19
            // bytes before the offsets.
            StreamContentReaderEx.ReadSize(contentReader);
  
            var methodID = contentReader.ReadUnaligned<UInt64>();
            var reJITID = contentReader.ReadUnaligned<UInt64>();
            var methodExtent = contentReader.ReadUnaligned<byte>();
            var countOfMapEntries = contentReader.ReadUnaligned<UInt16>();
  
            // The two offset lists are stored one after the other, not as pairs. With 3 entries,
            // three IL offsets (12 bytes) come first, then three native offsets (12 bytes). A
            // count of zero gives two empty arrays.
            var iLOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              iLOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var nativeOffsets = new UInt32[countOfMapEntries];
            for (int i = 0; i < countOfMapEntries; i++)
              nativeOffsets[i] = contentReader.ReadUnaligned<UInt32>();
  
            var clrInstanceID = contentReader.ReadUnaligned<UInt16>();
  
            buffer.CLRMethodRundownMethodDCStartILToNativeMapId1 = new CLRMethodRundownMethodDCStartILToNativeMapId1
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


        case EventId.CLRMethodRundownMethodDCStartILToNativeMapId2V1:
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
            // This has the same layout as the Id1 case, plus an 8-byte IL version id after the CLR
            // instance id.
            var iLVersionID = contentReader.ReadUnaligned<UInt64>();
  
            buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1 = new CLRMethodRundownMethodDCStartILToNativeMapId2V1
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


        // For these ids nothing past the header is read, and no payload field in the buffer
        // changes.
        case EventId.CLRMethodRundownDCStartCompleteId4V1:
        case EventId.CLRMethodRundownDCStartInitId5V1:
          break;


        // Any id not listed above throws instead of being skipped.
        default:
          throw new ArgumentOutOfRangeException();

      }
    }
  }
}
