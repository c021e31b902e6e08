/*
 * Reads .NET runtime events one at a time from a memory-mapped timeline section and turns them
 * into notifications on the shared IClrEvents object. GC start, stop and heap-stat events are
 * fired at once with the event's tick. Allocation-tick events are held back, keyed by tick, until
 * a stack-walk event whose target timestamp matches supplies a call-tree node. Method-load and
 * IL-to-native-map events can arrive in either order, so whichever comes first is parked in a
 * dictionary keyed by runtime method ID, and the second one fires the combined MethodOffsets.
 * TryGetCurrentEventTimestamp, ProcessEvent and ProcessEventsUntilOffset all move the same reader,
 * so the caller interleaves them against one shared position.
 */
using System;
using System.Collections.Generic;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.DotNetRuntime;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  [UsedImplicitly]
  public class DotNetRuntimeProcessor : IEventsProcessor
  {
    /// <summary>
    /// Class-wide logger; each instance derives a per-session sublogger from it in the constructor.
    /// </summary>
    private static readonly ILogger ourLogger = Logger.GetLogger<DotNetRuntimeProcessor>();
    
    private readonly IClrEvents myClrEvents;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    private readonly ILogger myLogger;
    /// <summary>
    /// Allocation data waiting for its stack walk, keyed by the SystemData.Tick of the allocation
    /// event; the stack walk's TargetTimeStamp is looked up against this key.
    /// </summary>
    private readonly Dictionary<ulong, AllocationTick> myAllocationTicks = new Dictionary<ulong, AllocationTick>();
    /// <summary>
    /// Managed method index from a load event whose IL map has not been seen yet; an entry is
    /// removed when the matching map arrives.
    /// </summary>
    private readonly Dictionary<ulong, int> myRuntimeMethodId2ManagedMethodIndex = new Dictionary<ulong, int>();
    /// <summary>
    /// IL maps that arrived before their load event, stored with ManagedMethodIndex 0 until the
    /// load event supplies the real index.
    /// </summary>
    private readonly Dictionary<ulong, MethodOffsets> myUnresolvedMethodOffsets = new Dictionary<ulong, MethodOffsets>();

    public DotNetRuntimeProcessor(
      IStreamingSections streamingSections,
      MediatorSessionId mediatorSessionId,
      [NotNull] IClrEvents clrEvents,
      [Inject((TimelineSectionTypes) 2121)] IMemoryMappedSection section,
      Lifetime lifetime)
    {
      this.myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof (clrEvents));
      // Parses the injected section into one event buffer at a time; SectionType reports this
      // reader's Type.
      this.myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
      // The sublogger name carries the session ID, so trace lines from different sessions can be
      // told apart.
      this.myLogger = ourLogger.GetSublogger($"{nameof (DotNetRuntimeProcessor)}_{mediatorSessionId}");
    }

    /// <summary>
    /// Reports the timestamp of the event now in the reader's buffer without consuming it.
    /// </summary>
    public bool TryGetCurrentEventTimestamp(out ulong timestamp)
    {
      return this.myReader.TryGetTimestamp(out timestamp);
    }

    /// <summary>
    /// Dispatches on the buffered event's ID; it does not advance the reader, so callers pair it
    /// with TryReadNextEvent.
    /// </summary>
    private void ProcessCurrentEvent()
    {
      this.myLogger.Trace($"{this.myReader.Buffer.EventId} {this.myReader.Buffer.SystemData.Tick}");
      switch (this.myReader.Buffer.EventId)
      {
        // Allocation ticks are only stored here and fired later with a callstack; the Id6 layout
        // has no ClrInstanceID, TypeID or type name, so 0, 0 and an empty string fill those
        // fields.
        case EventId.GarbageCollectionGCAllocationTickId6:
          AllocationTick allocationTick1 = new AllocationTick(0, this.myReader.Buffer.GarbageCollectionGCAllocationTickId6.AllocationAmount, this.myReader.Buffer.GarbageCollectionGCAllocationTickId6.AllocationKind, 0UL, string.Empty);
          // Indexer assignment, so a second allocation tick with the same tick value replaces the
          // first.
          this.myAllocationTicks[this.myReader.Buffer.SystemData.Tick] = allocationTick1;
          break;
        case EventId.GarbageCollectionGCAllocationTickId21V1:
          AllocationTick allocationTick2 = new AllocationTick(this.myReader.Buffer.GarbageCollectionGCAllocationTickId21V1.ClrInstanceID, this.myReader.Buffer.GarbageCollectionGCAllocationTickId21V1.AllocationAmount, this.myReader.Buffer.GarbageCollectionGCAllocationTickId21V1.AllocationKind, 0UL, string.Empty);
          this.myAllocationTicks[this.myReader.Buffer.SystemData.Tick] = allocationTick2;
          break;
        case EventId.GarbageCollectionGCAllocationTickId22V2:
          AllocationTick allocationTick3 = new AllocationTick(this.myReader.Buffer.GarbageCollectionGCAllocationTickId22V2.ClrInstanceID, this.myReader.Buffer.GarbageCollectionGCAllocationTickId22V2.AllocationAmount, this.myReader.Buffer.GarbageCollectionGCAllocationTickId22V2.AllocationKind, this.myReader.Buffer.GarbageCollectionGCAllocationTickId22V2.TypeID, this.myReader.Buffer.GarbageCollectionGCAllocationTickId22V2.TypeName);
          this.myAllocationTicks[this.myReader.Buffer.SystemData.Tick] = allocationTick3;
          break;
        case EventId.GarbageCollectionStartId1V1:
          this.myClrEvents.OnGcStart.Fire(this.myReader.Buffer.SystemData.Tick, new GcStart((int) this.myReader.Buffer.GarbageCollectionStartId1V1.Count, (int) this.myReader.Buffer.GarbageCollectionStartId1V1.Depth, (int) this.myReader.Buffer.GarbageCollectionStartId1V1.Reason, (int) this.myReader.Buffer.GarbageCollectionStartId1V1.Type, 0));
          break;
        case EventId.GarbageCollectionStopId2:
          this.myClrEvents.OnGcStop.Fire(this.myReader.Buffer.SystemData.Tick, new GcStop((int) this.myReader.Buffer.GarbageCollectionStopId2.Count, 0));
          break;
        case EventId.GarbageCollectionGCHeapStatsId18:
          // Id18 has no ClrInstanceID and only four generation sizes, so both are passed as 0;
          // only the V2 layout supplies GenerationSize4.
          this.myClrEvents.OnGcHeapStat.Fire(this.myReader.Buffer.SystemData.Tick, new GcHeapStat(0, this.myReader.Buffer.GarbageCollectionGCHeapStatsId18.GenerationSize0, this.myReader.Buffer.GarbageCollectionGCHeapStatsId18.GenerationSize1, this.myReader.Buffer.GarbageCollectionGCHeapStatsId18.GenerationSize2, this.myReader.Buffer.GarbageCollectionGCHeapStatsId18.GenerationSize3, 0UL));
          break;
        case EventId.GarbageCollectionGCHeapStatsId19V1:
          this.myClrEvents.OnGcHeapStat.Fire(this.myReader.Buffer.SystemData.Tick, new GcHeapStat(this.myReader.Buffer.GarbageCollectionGCHeapStatsId19V1.ClrInstanceID, this.myReader.Buffer.GarbageCollectionGCHeapStatsId19V1.GenerationSize0, this.myReader.Buffer.GarbageCollectionGCHeapStatsId19V1.GenerationSize1, this.myReader.Buffer.GarbageCollectionGCHeapStatsId19V1.GenerationSize2, this.myReader.Buffer.GarbageCollectionGCHeapStatsId19V1.GenerationSize3, 0UL));
          break;
        case EventId.GarbageCollectionGCHeapStatsId20V2:
          this.myClrEvents.OnGcHeapStat.Fire(this.myReader.Buffer.SystemData.Tick, new GcHeapStat(this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.ClrInstanceID, this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.GenerationSize0, this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.GenerationSize1, this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.GenerationSize2, this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.GenerationSize3, this.myReader.Buffer.GarbageCollectionGCHeapStatsId20V2.GenerationSize4));
          break;
        case EventId.StackWalk:
          JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.StackWalk stackWalk = this.myReader.Buffer.StackWalk;
          AllocationTick allocation;
          // A CallTreePtr of uint.MaxValue is treated as having no call tree; a stack walk with no
          // stored allocation at its TargetTimeStamp is dropped. When both hold, the fired event
          // carries the stack walk's own tick, not the allocation's.
          if (stackWalk.CallTreePtr != uint.MaxValue && this.myAllocationTicks.TryGetValue(stackWalk.TargetTimeStamp, out allocation))
          {
            this.myClrEvents.OnAllocationTickWithCallstack.Fire(this.myReader.Buffer.SystemData.Tick, new EventWithCallstack<AllocationTick>(allocation, CallTreeNode.GetNodeIndex(stackWalk.CallTreePtr)));
            break;
          }
          break;
        case EventId.CLRMethodMethodLoadVerboseId13:
          // The index comes from FunctionUID.Create applied to the event's ModuleID field, while
          // the dictionaries are keyed by its MethodID.
          int index = (int) FunctionUID.Create(this.myReader.Buffer.CLRMethodMethodLoadVerboseId13.ModuleID).Index;
          this.myLogger.Trace($"CLRMethodMethodLoadVerboseId13: {this.myReader.Buffer.CLRMethodMethodLoadVerboseId13.MethodID} -> {index}");
          MethodOffsets methodOffsets;
          // Remove pairs each IL map with one load event: if the map came first, a copy with the
          // real index is fired; otherwise the index is remembered for the map.
          if (this.myUnresolvedMethodOffsets.Remove(this.myReader.Buffer.CLRMethodMethodLoadVerboseId13.MethodID, out methodOffsets))
          {
            this.myClrEvents.OnMethodOffsets.Fire(methodOffsets with { ManagedMethodIndex = index });
            break;
          }
          this.myRuntimeMethodId2ManagedMethodIndex[this.myReader.Buffer.CLRMethodMethodLoadVerboseId13.MethodID] = index;
          break;
        case EventId.CLRMethodMethodILToNativeMapId15:
          // Mirror of the load case: a known index fires MethodOffsets at once, otherwise the
          // offsets are parked under the method ID.
          ulong methodId = this.myReader.Buffer.CLRMethodMethodILToNativeMapId15.MethodID;
          int managedMethodIndex;
          if (this.myRuntimeMethodId2ManagedMethodIndex.Remove(methodId, out managedMethodIndex))
          {
            this.myClrEvents.OnMethodOffsets.Fire(new MethodOffsets(managedMethodIndex, Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId15.ILOffsets, item => (int) item), Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId15.NativeOffsets, item => (int) item)));
            break;
          }
          // Parked with index 0; the load case overwrites it through a `with` copy before firing.
          this.myUnresolvedMethodOffsets[methodId] = new MethodOffsets(0, Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId15.ILOffsets, item => (int) item), Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId15.NativeOffsets, item => (int) item));
          break;
        // Same pairing as Id15, reading the V1 payload.
        case EventId.CLRMethodMethodILToNativeMapId16V1:
          ulong methodIdV1 = this.myReader.Buffer.CLRMethodMethodILToNativeMapId16V1.MethodID;
          int managedMethodIndexV1;
          if (this.myRuntimeMethodId2ManagedMethodIndex.Remove(methodIdV1, out managedMethodIndexV1))
          {
            this.myClrEvents.OnMethodOffsets.Fire(new MethodOffsets(managedMethodIndexV1, Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId16V1.ILOffsets, item => (int) item), Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId16V1.NativeOffsets, item => (int) item)));
            break;
          }
          this.myUnresolvedMethodOffsets[methodIdV1] = new MethodOffsets(0, Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId16V1.ILOffsets, item => (int) item), Array.ConvertAll<uint, int>(this.myReader.Buffer.CLRMethodMethodILToNativeMapId16V1.NativeOffsets, item => (int) item));
          break;
        case EventId.DebugIPCEvent_StartId23:
          // Debug IPC start and stop carry the thread ID from the event's system data.
          this.myClrEvents.OnDebugIpcStart.Fire(this.myReader.Buffer.SystemData.Tick, new DebugIpcStart(this.myReader.Buffer.SystemData.ThreadId));
          break;
        case EventId.DebugIPCEvent_StopId24:
          this.myClrEvents.OnDebugIpcStop.Fire(this.myReader.Buffer.SystemData.Tick, new DebugIpcStop(this.myReader.Buffer.SystemData.ThreadId));
          break;
        // These event IDs are accepted and ignored.
        case (EventId) 3:
        case (EventId) 4:
        case (EventId) 5:
        case (EventId) 8:
        case (EventId) 9:
        case (EventId) 10:
        case (EventId) 11:
        case (EventId) 12:
        case (EventId) 14:
        case (EventId) 17:
          break;
        default:
          // Any other event ID throws, which ends processing for this section.
          throw new ArgumentOutOfRangeException();
      }
    }

    public TimelineSectionTypes SectionType
    {
      get
      {
        return this.myReader.Type;
      }
    }

    /// <summary>
    /// Handles the buffered event, then advances; the result of TryReadNextEvent is not checked
    /// here.
    /// </summary>
    public void ProcessEvent()
    {
      this.ProcessCurrentEvent();
      this.myReader.TryReadNextEvent();
    }

    /// <summary>
    /// Each iteration reads the next event and then processes it, until the reader's offset reaches
    /// the requested one. For example, with the reader at 100 and 300 requested, events are read
    /// and handled until the offset is at least 300. If the section runs out first, it logs a
    /// warning and returns the tick of the event still in the buffer.
    /// </summary>
    public ulong ProcessEventsUntilOffset(ulong offset)
    {
      for (; this.myReader.Offset < offset; this.ProcessCurrentEvent())
      {
        if (!this.myReader.TryReadNextEvent())
        {
          ourLogger.Warn($"no events. Current offset: {this.myReader.Offset}, requested offset {offset}");
          return this.myReader.Buffer.SystemData.Tick;
        }
      }
      return this.myReader.Buffer.SystemData.Tick;
    }
  }
}
