/*
 * Declares the byte event codes for runtime events (garbage collection, method JIT and
 * IL-to-native maps, exceptions, contention, debugger IPC) and a struct for each payload read from
 * them. Several events come in more than one version, each with its own code and struct, and later
 * versions mostly add fields after an earlier list. Field types can also change between versions,
 * as with GCSuspendEEBegin, where Reason widens from ushort to uint. StackWalk and codes 3, 8, 10,
 * 11 and 12 have no struct here.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Values run from 0 to 24 with no gaps or repeats, and each equals the Id number in its name.
  /// </summary>
  public enum EventId : byte
  {
    StackWalk = 0,
    GarbageCollectionStartId1V1 = 1,
    GarbageCollectionGCAllocationTickId6 = 6,
    GarbageCollectionGCAllocationTickId7V2 = 7,
    GarbageCollectionGCAllocationTickId21V1 = 21,
    GarbageCollectionGCAllocationTickId22V2 = 22,
    GarbageCollectionGCFinalizersBeginId8V1 = 8,
    CLRMethodMethodLoadVerboseId13 = 13,
    CLRMethodMethodJittingStartedId14 = 14,
    CLRMethodMethodILToNativeMapId15 = 15,
    CLRMethodMethodILToNativeMapId16V1 = 16,
    GarbageCollectionStopId2 = 2,
    DebugIPCEvent_StartId23 = 23,
    DebugIPCEvent_StopId24 = 24,
    GarbageCollectionGCRestartEEEndId3V1 = 3,
    GarbageCollectionGCHeapStatsId18 = 18,
    GarbageCollectionGCHeapStatsId19V1 = 19,
    GarbageCollectionGCHeapStatsId20V2 = 20,
    ExceptionStartId9V1 = 9,
    ContentionStartId10V1 = 10,
    ContentionStartId17V2 = 17,
    AppDomainResourceManagementThreadCreatedId11 = 11,
    GarbageCollectionGCSuspendEEBeginId4 = 4,
    GarbageCollectionGCSuspendEEBeginId5V1 = 5,
    ContentionStopId12 = 12
  }

  /// <summary>
  /// Id16V1 repeats this field list and adds ILVersionID at the end.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodMethodILToNativeMapId15
  {
    public ulong MethodID;
    public ulong ReJITID;
    public byte MethodExtent;
    /// <summary>
    /// A ushort, so this count can go no higher than 65535.
    /// </summary>
    public ushort CountOfMapEntries;
    public uint[] ILOffsets;
    public uint[] NativeOffsets;
    public ushort ClrInstanceID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodMethodILToNativeMapId16V1
  {
    public ulong MethodID;
    public ulong ReJITID;
    public byte MethodExtent;
    public ushort CountOfMapEntries;
    public uint[] ILOffsets;
    public uint[] NativeOffsets;
    public ushort ClrInstanceID;
    public ulong ILVersionID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodMethodJittingStartedId14
  {
    public ulong MethodID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct CLRMethodMethodLoadVerboseId13
  {
    public ulong MethodID;
    public ulong ModuleID;
  }

  /// <summary>
  /// Only the V2 contention start has a payload struct; ContentionStartId10V1 and
  /// ContentionStopId12 have none.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ContentionStartId17V2
  {
    public ulong AssociatedObjectID;
    public ulong LockOwnerThreadID;
  }

  /// <summary>
  /// The debugger IPC start and stop payloads are the same single 16-byte Guid.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DebugIPCEvent_StartId23
  {
    public Guid ActivityId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DebugIPCEvent_StopId24
  {
    public Guid ActivityId;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct ExceptionStartId9V1
  {
    public string ExceptionType;
    public string ExceptionMessage;
  }

  /// <summary>
  /// The four allocation-tick versions do not form one chain. Id6 holds Amount and Kind. Id7V2 adds
  /// TypeName as the third field, while Id21V1 puts ClrInstanceID there instead. Id22V2 follows
  /// Id21V1 and then adds TypeID and TypeName.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCAllocationTickId21V1
  {
    public uint AllocationAmount;
    public uint AllocationKind;
    public ushort ClrInstanceID;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCAllocationTickId22V2
  {
    public uint AllocationAmount;
    public uint AllocationKind;
    public ushort ClrInstanceID;
    public ulong TypeID;
    public string TypeName;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCAllocationTickId6
  {
    public uint AllocationAmount;
    public uint AllocationKind;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCAllocationTickId7V2
  {
    public uint AllocationAmount;
    public uint AllocationKind;
    public string TypeName;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCHeapStatsId18
  {
    public ulong GenerationSize0;
    public ulong TotalPromotedSize0;
    public ulong GenerationSize1;
    public ulong TotalPromotedSize1;
    public ulong GenerationSize2;
    public ulong TotalPromotedSize2;
    public ulong GenerationSize3;
    public ulong TotalPromotedSize3;
    public ulong FinalizationPromotedSize;
    public ulong FinalizationPromotedCount;
    public uint PinnedObjectCount;
    public uint SinkBlockCount;
    public uint GCHandleCount;
  }

  /// <summary>
  /// V1 is the Id18 list plus ClrInstanceID at the end, and V2 then adds the two generation-4
  /// fields after that.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCHeapStatsId19V1
  {
    public ulong GenerationSize0;
    public ulong TotalPromotedSize0;
    public ulong GenerationSize1;
    public ulong TotalPromotedSize1;
    public ulong GenerationSize2;
    public ulong TotalPromotedSize2;
    public ulong GenerationSize3;
    public ulong TotalPromotedSize3;
    public ulong FinalizationPromotedSize;
    public ulong FinalizationPromotedCount;
    public uint PinnedObjectCount;
    public uint SinkBlockCount;
    public uint GCHandleCount;
    public ushort ClrInstanceID;
  }

  /// <summary>
  /// With Pack = 1 there is no padding after the ushort ClrInstanceID. Ten ulongs (80 bytes), three
  /// uints (12 bytes) and the ushort (2 bytes) put GenerationSize4 at offset 94 rather than at an
  /// 8-aligned 96.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCHeapStatsId20V2
  {
    public ulong GenerationSize0;
    public ulong TotalPromotedSize0;
    public ulong GenerationSize1;
    public ulong TotalPromotedSize1;
    public ulong GenerationSize2;
    public ulong TotalPromotedSize2;
    public ulong GenerationSize3;
    public ulong TotalPromotedSize3;
    public ulong FinalizationPromotedSize;
    public ulong FinalizationPromotedCount;
    public uint PinnedObjectCount;
    public uint SinkBlockCount;
    public uint GCHandleCount;
    public ushort ClrInstanceID;
    public ulong GenerationSize4;
    public ulong TotalPromotedSize4;
  }

  /// <summary>
  /// Reason is a ushort here but a uint in Id5V1, so the two versions do not share a layout even
  /// though the field names match.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCSuspendEEBeginId4
  {
    public ushort Reason;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionGCSuspendEEBeginId5V1
  {
    public uint Reason;
  }

  /// <summary>
  /// Start holds four uint fields; the stop payload keeps only Count.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionStartId1V1
  {
    public uint Count;
    public uint Depth;
    public uint Reason;
    public uint Type;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarbageCollectionStopId2
  {
    public uint Count;
  }
}
