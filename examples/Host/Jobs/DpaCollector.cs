// Plays the DPA collector's part (a device of the host, not rebuilt): writes into a session's streaming storage
// the sections the runtime's events fill — the modules and methods it loaded and the call tree of the stacks it
// saw — for the methods of a sample shop (never run: only their metadata and PDB are used).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.V2;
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
