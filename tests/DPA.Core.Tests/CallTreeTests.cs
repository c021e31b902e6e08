/*
 * Writes in memory the sections a collector would produce for this test assembly: its module path,
 * two methods with tokens, address ranges and names, and an unresolved call tree. It loads them
 * into the session's module, method and call tree services, which feed a LohInspection. Then it
 * fires CLR events in session order: start, per-method offsets, one LOH allocation with a
 * callstack, and the end. The suspicion raised must list Callee then Caller, both as user code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Session.Metadata;
using DPA.Core.SolutionComponents;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class CallTreeTests
  {
    /// <summary>
    /// Method i occupies Start + i * Size for Size bytes: Caller spans 0x10000 to 0x10FFF and
    /// Callee 0x11000 to 0x11FFF.
    /// </summary>
    private const ulong Start = 0x10000, Size = 0x1000;

    [Fact]
    public void SuspicionStackIsResolvedFromTheCollectorsSectionsAndThePdb()
    {
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var storage = new StreamingStorage(lifetime);
      // The collector's part: this test assembly's module, two of its methods, and the node of Callee called by Caller.
      var writer = storage.OpenReadWrite(lifetime);
      var moduleData = writer.CreateSection(lifetime, (int) TimelineSectionTypes.ETWManagedModuleData, 1);
      // UTF-16 text with a leading NUL of two bytes, so the path starts at byte 2, the Offset
      // given in the module record below.
      moduleData.Write(Encoding.Unicode.GetBytes("\0" + typeof(CallTreeTests).Assembly.Location + "\0"));
      Write(writer, TimelineSectionTypes.ETWUnorderedManagedModule, new ETWUnorderedManagedModule { Index = 0, Offset = 2 });
      // Both methods are public static, so GetMethod finds them by name alone.
      var methods = new[] { typeof(CallTreeTests).GetMethod(nameof(Caller)), typeof(CallTreeTests).GetMethod(nameof(Callee)) };
      var functions = writer.CreateSection(lifetime, (int) TimelineSectionTypes.ETWManagedFunction, 1);
      var resolveData = writer.CreateSection(lifetime, (int) TimelineSectionTypes.ETWManagedFunctionResolveData, 1);
      var functionData = writer.CreateSection(lifetime, (int) TimelineSectionTypes.ETWManagedFunctionData, 1);
      for (var i = 0; i < methods.Length; i++)
      {
        // Each function record carries the method's real metadata token in this assembly.
        Write(functions, new ETWManagedFunction { Token = { Value = (uint) methods[i].MetadataToken } });
        // i = 0 gives Caller at 0x10000 and i = 1 gives Callee at 0x11000, each 0x1000 bytes long.
        Write(resolveData, new ETWManagedFunctionResolveData { StartAddress = Start + (ulong) i * Size, Size = (uint) Size });
        // Class name, method name and an empty parameter list, separated by NULs in UTF-16.
        functionData.Write(Encoding.Unicode.GetBytes($"{nameof(CallTreeTests)}\0{methods[i].Name}\0()\0"));
      }
      var callTreeSection = writer.CreateSection(lifetime, (int) TimelineSectionTypes.UnresolvedCallTree, 1);
      Write(callTreeSection, new CallTreeNode(0, 0, true));
      // 0x10001 falls inside Caller's range.
      Write(callTreeSection, new CallTreeNode(Start + 1, 0, true));
      // 0x11001 falls inside Callee's range. Counting from 0, this third node is at position 2,
      // the callstack value the allocation event carries.
      Write(callTreeSection, new CallTreeNode(Start + Size + 1, 1, true));

      var sections = new StreamingSections(storage);
      sections.AttachStreaming(lifetime);
      // Any request for a section not written above throws, failing the test.
      sections.LoadSections(_ => throw new InvalidOperationException("no other section"));
      var clrEvents = new ClrEvents();
      var sessionMethods = new SessionMethods(lifetime, clrEvents, new SessionModules(clrEvents, sections, lifetime), sections);
      var callTree = new CallTree(new StackframeResolver(lifetime, clrEvents, sessionMethods), sessionMethods, sections, lifetime);
      var events = new DataEventsProvider(lifetime, clrEvents, new ExecutingCommandCache(), new NullSessionStatistics());
      var inspection = new LohInspection(lifetime, events, default, callTree);
      Suspicion found = null;
      inspection.OnSuspicion.Advise(lifetime, s => found = s);

      clrEvents.SessionStarted.Fire(new SessionStarted(1, true, 1000, DateTime.UtcNow, 0));
      for (var i = 0; i < methods.Length; i++)
        clrEvents.OnMethodOffsets.Fire(new MethodOffsets(i, new[] { 0 }, new[] { 0 }));
      clrEvents.OnAllocationTickWithCallstack.Fire(10, new EventWithCallstack<AllocationTick>(
        new AllocationTick(0, 100_000, AllocationTick.LohAllocationKind, 1, "System.Byte[]"), 2));
      clrEvents.EventsFinished.Fire();

      Assert.NotNull(found);
      // Innermost frame first: Callee, then its caller.
      Assert.Equal(new[] { nameof(Callee), nameof(Caller) },
        Array.ConvertAll(found.RuntimeStackTrace.StackFrames, f => sessionMethods.GetMetadataMethod(f.ManagedMethodIndex).MethodNameParts.Name));
      Assert.All(found.RuntimeStackTrace.StackFrames, f => Assert.True(f.IsUserCode));
    }

    /// <summary>
    /// Never run by the test; only the metadata and names of these two methods are used.
    /// </summary>
    public static void Caller() => Callee();

    public static byte[] Callee() => new byte[100_000];

    private static void Write<T>(IMemoryMappedStorage storage, TimelineSectionTypes type, T value) where T : unmanaged =>
      Write(storage.CreateSection(Lifetime.Eternal, (int) type, 1), value);

    private static void Write<T>(IMemoryMappedSection section, T value) where T : unmanaged =>
      section.Write(MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref value, 1)));
  }
}
