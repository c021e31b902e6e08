// Plays the DPA collector's part (a device of the host, not rebuilt): writes into a session's streaming storage
// the sections the runtime's events fill — the modules and methods it loaded and the call tree of the stacks it
// saw — and the events of one session: its start and stop, method loads, allocations and SQL commands with their
// stacks, for the methods of a sample shop (never run: only their metadata and PDB are used).
// The sample shop keeps its code analysis attributes (the DPA suppression on LoadOrders) in its metadata.
#define CODE_ANALYSIS
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.V2;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider;
using ServiceEvent = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId;
using RuntimeEvent = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16.EventId;
using CounterEvent = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DotNet_Event_Counters.V16.EventId;
using SqlEvent = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16.EventId;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;

namespace Host.Jobs
{
  public static class DpaCollector
  {
    // Call tree nodes of the stacks the events point at; node 0 is the root.
    public const int RequestNode = 1, LoadOrdersNode = 2, ExecuteReaderNode = 3, BuildFilterNode = 4, ReadReportNode = 5;

    private const ulong CodeStart = 0x7F00_0001_0000;
    private const uint CodeSize = 0x1000;

    private static readonly MethodBase[] ourMethods =
    {
      typeof(SampleShop).GetMethod(nameof(SampleShop.HandleRequest)),
      typeof(SampleShop).GetMethod(nameof(SampleShop.LoadOrders)),
      typeof(DbCommand).GetMethod(nameof(DbCommand.ExecuteReader), Type.EmptyTypes),
      typeof(SampleShop).GetMethod(nameof(SampleShop.BuildFilter)),
      typeof(SampleShop).GetMethod(nameof(SampleShop.ReadReport)),
    };

    // Node i + 1 stands in method i, called from node parents[i].
    private static readonly int[] ourParents = { 0, RequestNode, LoadOrdersNode, RequestNode, RequestNode };

    public static void WriteSections(Lifetime lifetime, IMemoryMappedStorage storage)
    {
      var modules = new List<Module>();
      var moduleData = Section(lifetime, storage, TimelineSectionTypes.ETWManagedModuleData);
      moduleData.Write(new byte[2]); // offset 0 means "no data"
      long moduleDataOffset = 2;
      var moduleSection = Section(lifetime, storage, TimelineSectionTypes.ETWUnorderedManagedModule);
      var functions = Section(lifetime, storage, TimelineSectionTypes.ETWManagedFunction);
      var resolveData = Section(lifetime, storage, TimelineSectionTypes.ETWManagedFunctionResolveData);
      var functionData = Section(lifetime, storage, TimelineSectionTypes.ETWManagedFunctionData);
      var callTree = Section(lifetime, storage, TimelineSectionTypes.UnresolvedCallTree);
      Write(callTree, new CallTreeNode(0, 0, true));

      for (var i = 0; i < ourMethods.Length; i++)
      {
        var method = ourMethods[i];
        var module = modules.IndexOf(method.Module);
        if (module < 0)
        {
          modules.Add(method.Module);
          module = modules.Count - 1;
          Write(moduleSection, new ETWUnorderedManagedModule { Index = (uint) module, Offset = moduleDataOffset });
          var path = Encoding.Unicode.GetBytes(method.Module.Assembly.Location + "\0");
          moduleData.Write(path);
          moduleDataOffset += path.Length;
        }
        Write(functions, new ETWManagedFunction { ModuleUID = { Index = (uint) module }, Token = { Value = (uint) method.MetadataToken } });
        Write(resolveData, new ETWManagedFunctionResolveData { StartAddress = Start(i), Size = CodeSize, CallTreeOffset = 0 });
        functionData.Write(Encoding.Unicode.GetBytes($"{method.DeclaringType!.FullName}\0{method.Name}\0()\0"));
        // The frame's instruction pointer lies in the middle of the method's code.
        Write(callTree, new CallTreeNode(Start(i) + (ulong) NativeOffset(IlLength(method) / 2), ourParents[i], true));
      }
    }

    /// <summary>
    /// The events of the session, as the collector writes them: its start and stop in the service section, the
    /// runtime's method loads and allocation ticks (each followed by its stack walk) in the runtime section, and the
    /// SQL commands that EF Core and SqlClient under it report (with their stacks) in the diagnostic source section.
    /// </summary>
    public static void WriteEvents(Lifetime lifetime, IMemoryMappedStorage storage)
    {
      var service = storage.CreateSection(lifetime, (int) TimelineSectionTypes.SERVICE, 2);
      var now = DateTime.UtcNow;
      Event(service, 0, (byte) ServiceEvent.SessionStartId11V1, Bytes(new SessionStartId11V1 { ProcessId = (uint) Environment.ProcessId, TimerResolution = 10_000_000,
        Year = (ushort) now.Year, Month = (ushort) now.Month, Day = (ushort) now.Day, IsEventsOrdered = 1 }));

      var runtime = storage.CreateSection(lifetime, 2121, 1);
      foreach (var offsets in MethodOffsets())
      {
        var id = 0x1000UL + (ulong) offsets.ManagedMethodIndex;
        // The runtime's method id and, in the module id's place, the method's index in the session.
        Event(runtime, 1, (byte) RuntimeEvent.CLRMethodMethodLoadVerboseId13, Bytes(new CLRMethodMethodLoadVerboseId13 { MethodID = id, ModuleID = (ulong) offsets.ManagedMethodIndex }));
        var map = new List<byte>();
        map.AddRange(BitConverter.GetBytes((ushort) 1)); // size, not read
        map.AddRange(BitConverter.GetBytes(id));
        map.AddRange(BitConverter.GetBytes(0UL));
        map.Add(0);
        map.AddRange(BitConverter.GetBytes((ushort) offsets.IlOffsets.Length));
        foreach (var offset in offsets.IlOffsets.Concat(offsets.NativeOffsets))
          map.AddRange(BitConverter.GetBytes((uint) offset));
        map.AddRange(BitConverter.GetBytes((ushort) 0));
        Event(runtime, 1, (byte) RuntimeEvent.CLRMethodMethodILToNativeMapId15, map.ToArray());
      }
      Allocation(runtime, 100, 102_400, AllocationTick.SohAllocationKind, "Host.Jobs.DpaCollector+SampleShop+<>c__DisplayClass3_0", BuildFilterNode);
      Allocation(runtime, 110, 2_097_152, AllocationTick.LohAllocationKind, "System.Byte[]", ReadReportNode);

      var sql = storage.CreateSection(lifetime, (int) TimelineSectionTypes.DiagnosticSourceParsed, 1);
      for (var i = 0; i < 3; i++)
        Command(sql, 200 + (ulong) i * 10, "SELECT * FROM Orders WHERE Id = @id", "00:00:00.004", true);
      Command(sql, 300, "UPDATE Stock SET Count = Count - 1", "00:00:00.750", false);

      Event(service, 1000, (byte) ServiceEvent.SessionStopId3, Bytes(new SessionStopId3 { Tick = 1000 }));
    }

    /// <summary>
    /// The start of a session that keeps running, as a runtime's collector opens it: the runtime and counter sections get
    /// their first events (a garbage collection, the GC heap size) before the start event that dates the session at
    /// <paramref name="start"/>, so the backend finds them all; the ticks count from the start in 100 ns steps.
    /// </summary>
    public static (IMemoryMappedSection Runtime, IMemoryMappedSection Counters) StartSession(Lifetime lifetime, IMemoryMappedStorage storage, DateTime start)
    {
      var service = storage.CreateSection(lifetime, (int) TimelineSectionTypes.SERVICE, 2);
      var runtime = storage.CreateSection(lifetime, 2121, 1);
      var counters = storage.CreateSection(lifetime, (int) TimelineSectionTypes.DPACountersProvider_event, 1);
      GcSample(runtime, counters, 1, 1);
      Event(service, 0, (byte) ServiceEvent.SessionStartId11V1, Bytes(new SessionStartId11V1 { ProcessId = (uint) Environment.ProcessId, TimerResolution = 10_000_000,
        Year = (ushort) start.Year, Month = (ushort) start.Month, Day = (ushort) start.Day, Hour = (ushort) start.Hour, Minute = (ushort) start.Minute,
        Second = (ushort) start.Second, Millisecond = (ushort) start.Millisecond, IsEventsOrdered = 1 }));
      return (runtime, counters);
    }

    /// <summary>The runtime's garbage collection number <paramref name="count"/>: its start at the tick and its stop 2 ms later.</summary>
    public static void Gc(IMemoryMappedSection runtime, ulong tick, uint count)
    {
      Event(runtime, tick, (byte) RuntimeEvent.GarbageCollectionStartId1V1, Bytes(new GarbageCollectionStartId1V1 { Count = count }));
      Event(runtime, tick + 20_000, (byte) RuntimeEvent.GarbageCollectionStopId2, Bytes(new GarbageCollectionStopId2 { Count = count }));
    }

    /// <summary>An event counter's mean over the last second, as the runtime's counters provider reports it.</summary>
    public static void Counter(IMemoryMappedSection counters, ulong tick, string provider, string name, string displayName, string units, double mean) =>
      Event(counters, tick, (byte) CounterEvent.MeanCounterId2, Strings(provider, name, displayName, units).Concat(BitConverter.GetBytes(mean)).Concat(BitConverter.GetBytes(1.0)).ToArray());

    /// <summary>The garbage collection number <paramref name="count"/> and the GC heap size counter that follows it.</summary>
    public static void GcSample(IMemoryMappedSection runtime, IMemoryMappedSection counters, ulong tick, uint count)
    {
      Gc(runtime, tick, count);
      Counter(counters, tick, "System.Runtime", "gc-heap-size", "GC Heap Size", "MB", count);
    }

    // EF Core's executing and executed events; SqlClient under it reports the same command once more.
    private static void Command(IMemoryMappedSection section, ulong tick, string text, string duration, bool withSqlClient)
    {
      var command = Guid.NewGuid().ToString();
      Event(section, tick, (byte) SqlEvent.EfCoreSqlCommandExecutingId6V1, Strings(command, text, "connection"));
      Stack(section, tick, ExecuteReaderNode);
      if (withSqlClient)
      {
        Event(section, tick + 1, (byte) SqlEvent.SqlClientSqlCommandExecutingId16V1, Strings(command, text, "connection"));
        Stack(section, tick + 1, ExecuteReaderNode);
      }
      Event(section, tick + 5, (byte) SqlEvent.EfCoreSqlCommandExecutedId7, Strings(command, duration));
    }

    private static void Allocation(IMemoryMappedSection section, ulong tick, uint amount, uint kind, string type, int node)
    {
      var name = Encoding.Unicode.GetBytes(type + "\0");
      var payload = new List<byte> { 8 };
      payload.AddRange(BitConverter.GetBytes((ushort) (4 + 4 + 2 + 8 + name.Length)));
      payload.AddRange(BitConverter.GetBytes(amount));
      payload.AddRange(BitConverter.GetBytes(kind));
      payload.AddRange(BitConverter.GetBytes((ushort) 0));
      payload.AddRange(BitConverter.GetBytes(0UL));
      payload.AddRange(name);
      Event(section, tick, (byte) RuntimeEvent.GarbageCollectionGCAllocationTickId22V2, payload.ToArray());
      Stack(section, tick, node);
    }

    // The stack of the event just before it: that event's tick and its call tree node.
    private static void Stack(IMemoryMappedSection section, ulong tick, int node) =>
      Event(section, tick + 1, (byte) RuntimeEvent.StackWalk, Bytes(new StackWalk { TargetTimeStamp = tick, CallTreePtr = (uint) (node * Unsafe.SizeOf<CallTreeNode>()) }));

    private static void Event(IMemoryMappedSection section, ulong tick, byte id, byte[] payload)
    {
      // One write, so a reader never finds an event without its payload.
      section.Write(Bytes(new SystemData { Tick = tick, ThreadId = 7, EventId = id }).Concat(payload).ToArray());
    }

    // A size and null-terminated UTF-16 strings.
    private static byte[] Strings(params string[] values)
    {
      var text = Encoding.Unicode.GetBytes(string.Concat(values.Select(value => value + "\0")));
      return BitConverter.GetBytes((ushort) text.Length).Concat(text).ToArray();
    }

    private static byte[] Bytes<T>(T value) where T : unmanaged => MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1)).ToArray();

    /// <summary>The runtime's IL-to-native maps of the methods, in their order of load (a made-up 4 bytes per IL byte).</summary>
    public static IEnumerable<MethodOffsets> MethodOffsets()
    {
      for (var i = 0; i < ourMethods.Length; i++)
      {
        var il = new int[IlLength(ourMethods[i])];
        var native = new int[il.Length];
        for (var offset = 0; offset < il.Length; offset++)
          native[offset] = NativeOffset(il[offset] = offset);
        yield return new MethodOffsets(i, il, native);
      }
    }

    private static int IlLength(MethodBase method) => method.GetMethodBody()?.GetILAsByteArray()?.Length ?? 1;
    private static int NativeOffset(int ilOffset) => ilOffset * 4;
    private static ulong Start(int method) => CodeStart + (ulong) method * CodeSize;

    private static IMemoryMappedSection Section(Lifetime lifetime, IMemoryMappedStorage storage, TimelineSectionTypes type) =>
      storage.CreateSection(lifetime, (int) type, 1);

    private static void Write<T>(IMemoryMappedSection section, T value) where T : unmanaged =>
      section.Write(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1)));

    /// <summary>The sample program whose runtime events the collector reports.</summary>
    public static class SampleShop
    {
      public static void HandleRequest()
      {
        var orders = LoadOrders();
        var filter = BuildFilter(orders.Count);
        Console.WriteLine(filter("x") ? ReadReport().Length : 0);
      }

      [SuppressMessage("ReSharper.DPA", "DPA0009: SQL command duration", MessageId = "Command: UPDATE Stock")]
      public static List<string> LoadOrders()
      {
        var orders = new List<string>();
        using (var reader = Connection().CreateCommand().ExecuteReader())
          while (reader.Read())
            orders.Add(reader.GetString(0));
        return orders;
      }

      public static Func<string, bool> BuildFilter(int minimum)
      {
        return order => order.Length > minimum;
      }

      public static byte[] ReadReport()
      {
        var report = new byte[2 * 1024 * 1024];
        return report;
      }

      private static DbConnection Connection() => throw new NotSupportedException("never run");
    }
  }
}
