/*
 * Gives access to the sections of a streaming session: it attaches streaming for a Lifetime, loads
 * sections through a callback and exposes typed readers for the call tree, functions, modules and
 * sequence points. Loading is observable, and statistics can be flushed into a caller's value.
 */
using System;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.Service;
using JetBrains.Collections.Viewable;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.Lifetimes;

namespace DPA.Core.Session
{
  public interface IStreamingSections
  {
    /// <summary>
    /// The Lifetime bounds how long data access stays attached.
    /// </summary>
    void AttachStreaming(Lifetime dataAccessLifetime);
    /// <summary>
    /// Loaded sections are handed to the given callback.
    /// </summary>
    void LoadSections(Action<IMemoryMappedSection> processors);

    OptionalSectionParserStreamReader<OneEventBuffer, Parser> GetServiceSectionReader();
    /// <summary>
    /// An observable flag, so consumers can react once the sections have loaded.
    /// </summary>
    IReadonlyProperty<bool> SectionsLoaded { get; }

    CachedUnalignedStructStreamingSection<CallTreeNode> UnresolvedCallTreeReader { get; }

    IStreamingSectionEnumerator<ETWManagedFunction> ETWManagedFunctionReader { get; }
    IStreamingSectionEnumerator<ETWManagedFunctionResolveData> ETWManagedFunctionResolveDataReader { get; }
    IStreamingSectionEnumerator<ETWManagedFunctionData> ETWManagedFunctionDataReader { get; }
    IStreamingSectionEnumerator<ETWUnorderedManagedModule> ETWUnorderedManagedModuleReader { get; }
    ETWManagedModuleDataSection ETWModuleDataReader { get; }
    EventPipeWeakSequencePointsReader EventPipeWeakSequencePointsReader { get; }

    /// <summary>
    /// Passed by ref, so the implementation can write into the caller's own variable even if
    /// SessionDataStatistics is a struct.
    /// </summary>
    void FlushStatistics(ref SessionDataStatistics statistics);
  }
}
