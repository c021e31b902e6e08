/*
 * Exposes the sections of a profiling session's memory-mapped storage as typed readers and reports
 * how big each section is. AttachStreaming takes the storage from the streaming source and records
 * the lifetime under which all later readers live. It must be called before LoadSections or
 * GetServiceSectionReader. LoadSections walks every section once, keeps readers for a fixed set of
 * section types, hands every other section to a caller-supplied callback, and then raises
 * SectionsLoaded. FlushStatistics walks the sections again on its own and writes their ready sizes
 * into a statistics struct, doing nothing if storage was never attached.
 */
using System;
using DPA.Core.DataCollector.Dal.V2;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using static JetBrains.Diagnostics.StringInterpolation.JetLogTraceInterpolatedStringHandler;
using static JetBrains.Diagnostics.StringInterpolation.JetLogWarnInterpolatedStringHandler;
using Service = DPA.Core.DataCollector.Dal.V2.Service;

namespace DPA.Core.Session
{
  /// <summary>
  /// Holds state between calls: the storage and lifetime set by AttachStreaming are read by every
  /// later method, and the reader properties stay null until LoadSections meets the matching
  /// section type.
  /// </summary>
  public class StreamingSections : IStreamingSections
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<StreamingSections>();

    private IStreamingStorage myStreamingStorage;
    /// <summary>
    /// Null until AttachStreaming runs; FlushStatistics checks this to tell whether storage was
    /// taken.
    /// </summary>
    [CanBeNull] private IMemoryMappedStorage myMmsStorage;
    /// <summary>
    /// Owns every section and reader created by LoadSections and GetServiceSectionReader, so those
    /// stay usable until this lifetime ends.
    /// </summary>
    private Lifetime myDataAccessLifetime;
    /// <summary>
    /// Starts false and is set to true only when a LoadSections pass finishes without throwing.
    /// </summary>
    private readonly ViewableProperty<bool> mySectionsLoaded;

    public StreamingSections(IStreamingStorage streamingStorage)
    {
      myStreamingStorage = streamingStorage;
      mySectionsLoaded = new ViewableProperty<bool>();
    }

    public IReadonlyProperty<Boolean> SectionsLoaded => mySectionsLoaded;

    /// <summary>
    /// Set by LoadSections; if the same section type shows up twice, the later section replaces the
    /// earlier reader.
    /// </summary>
    public CachedUnalignedStructStreamingSection<CallTreeNode> UnresolvedCallTreeReader { get; private set; }

    public IStreamingSectionEnumerator<ETWManagedFunction> ETWManagedFunctionReader { get; private set; }

    public IStreamingSectionEnumerator<ETWManagedFunctionResolveData> ETWManagedFunctionResolveDataReader { get; private set; }

    public IStreamingSectionEnumerator<ETWManagedFunctionData> ETWManagedFunctionDataReader { get; private set; }

    public IStreamingSectionEnumerator<ETWUnorderedManagedModule> ETWUnorderedManagedModuleReader { get; private set; }

    public ETWManagedModuleDataSection ETWModuleDataReader { get; private set; }

    public EventPipeWeakSequencePointsReader EventPipeWeakSequencePointsReader { get; private set; }

    /// <summary>
    /// Takes the memory-mapped storage under the given lifetime, so the storage and everything read
    /// from it are tied to that lifetime.
    /// </summary>
    public void AttachStreaming(Lifetime dataAccessLifetime)
    {
      myDataAccessLifetime = dataAccessLifetime;
      myMmsStorage = myStreamingStorage.TakeStorage(myDataAccessLifetime);
    }
    
    /// <summary>
    /// Builds a new reader on each call from the current lifetime and storage, so it needs
    /// AttachStreaming to have run first; it does not wait for LoadSections.
    /// </summary>
    public OptionalSectionParserStreamReader<Service.OneEventBuffer, Service.Parser> GetServiceSectionReader()
    {
      return new OptionalSectionParserStreamReader<Service.OneEventBuffer, Service.Parser>(myDataAccessLifetime, myMmsStorage, TimelineSectionTypes.SERVICE, 2);
    }
    
    /// <summary>
    /// The processors callback gets one freshly created section for each section whose type has no
    /// reader property here. Those sections live under the data access lifetime, not the local one,
    /// so the callback may keep them.
    /// </summary>
    public void LoadSections(Action<IMemoryMappedSection> processors)
    {
      ourLogger.Trace("LoadSections");

      // This nested lifetime only bounds the section enumerator and ends when the method returns,
      // even if it throws. The sections it yields are created under the outer data access
      // lifetime, so they outlive the loop.
      using var l = Lifetime.Define(myDataAccessLifetime, "GlobalMmsSectionEnumerator");
      // Casts the storage field without a null check, so calling this before AttachStreaming fails
      // here.
      var mmsReader = ((ISectionsContainer)myMmsStorage).LoadSections(l.Lifetime);

      while (mmsReader.MoveNext())
      {
        ourLogger.Trace($"{(TimelineSectionTypes)mmsReader.Current.Type}:{mmsReader.Current.Version} section found");
        
        switch ((TimelineSectionTypes)mmsReader.Current.Type)
        {
          case TimelineSectionTypes.UnresolvedCallTree:
            // Unlike the enumerator-based properties below, this reader is kept as the section
            // object itself.
            UnresolvedCallTreeReader = new CachedUnalignedStructStreamingSection<CallTreeNode>(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime));
            break;

          case TimelineSectionTypes.ETWManagedFunction:
            ETWManagedFunctionReader = new UnalignedBlittableStructStreamingSection<ETWManagedFunction>(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime)).GetEnumerator();
            break;

          case TimelineSectionTypes.ETWManagedFunctionData:
            ETWManagedFunctionDataReader = new ETWManagedFunctionDataSection(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime)).GetEnumerator();
            break;

          case TimelineSectionTypes.ETWManagedFunctionResolveData:
            ETWManagedFunctionResolveDataReader = new UnalignedBlittableStructStreamingSection<ETWManagedFunctionResolveData>(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime)).GetEnumerator();
            break;

          case TimelineSectionTypes.ETWUnorderedManagedModule:
            ETWUnorderedManagedModuleReader = new UnalignedBlittableStructStreamingSection<ETWUnorderedManagedModule>(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime)).GetEnumerator();
            break;

          case TimelineSectionTypes.ETWManagedModuleData:
            ETWModuleDataReader = new ETWManagedModuleDataSection(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime));
            break;

          case TimelineSectionTypes.EventPipeWeakSequencePoints:
            EventPipeWeakSequencePointsReader = new EventPipeWeakSequencePointsReader(myDataAccessLifetime, mmsReader.Current.CreateSection(myDataAccessLifetime));
            break;

          // Section types not matched above, including any unknown type value, go to the caller's
          // callback.
          default:
            processors(mmsReader.Current.CreateSection(myDataAccessLifetime));
            break;
        }
      }

      // Set only after the enumeration finishes; if a reader constructor or the callback throws,
      // SectionsLoaded stays false.
      mySectionsLoaded.Value = true;
    }

    /// <summary>
    /// Overwrites one size field for each known section type and adds to SnapshotSizeTotalReady.
    /// Calling it twice on the same struct therefore leaves the per-section fields the same but
    /// doubles what the loop adds to the total.
    /// </summary>
    public void FlushStatistics(ref SessionDataStatistics statistics)
    {
      ourLogger.Trace("FlushStatistics");

      // AttachStreaming has not run, so there is nothing to measure and the statistics are left
      // untouched.
      if (myMmsStorage == null)
      {
        ourLogger.Verbose("FlushStatistics mms not loaded");
        return;
      }

      // Uses its own enumeration separate from LoadSections, so it works whether or not sections
      // were loaded.
      using var l = Lifetime.Define(myDataAccessLifetime, "GlobalMmsSectionEnumerator");
      var mmsReader = ((ISectionsContainer)myMmsStorage).LoadSections(l.Lifetime);

      while (mmsReader.MoveNext())
      {
        // Sections and data here are created under the local lifetime, so they are released when
        // the method returns, unlike the readers kept by LoadSections.
        var data = mmsReader.Current.CreateSection(l.Lifetime).LoadSectionData(l.Lifetime);
        // A section without data is only logged; it adds nothing to the total and sets no size
        // field.
        if (data == null)
        {
          ourLogger.Warn($"no section data for section {(TimelineSectionTypes)mmsReader.Current.Type}:{mmsReader.Current.Version}");
          continue;
        }

        ourLogger.Trace($"{(TimelineSectionTypes)mmsReader.Current.Type}:{mmsReader.Current.Version} size: {data.ReadyPosition}");
        // The total counts every section that has data, including those with no field of their
        // own. For example, ready sizes of 100 and 40 add 140.
        statistics.SnapshotSizeTotalReady += data.ReadyPosition;

        switch ((TimelineSectionTypes)mmsReader.Current.Type)
        {
          case TimelineSectionTypes.ENVDATA:
            statistics.SectionSizeEnvironment = data.ReadyPosition;
            break;

          case TimelineSectionTypes.MODULEPATH:
            statistics.SectionSizeModulePath = data.ReadyPosition;
            break;

          case TimelineSectionTypes.DIAGNOSTICS_SOURCE_DATA_ITEMS:
            statistics.SectionSizeDiagnosticSourceParsedEvents = data.ReadyPosition;
            break;

          case TimelineSectionTypes.INPUT_DELAYS:
            statistics.SectionSizeInputDelays = data.ReadyPosition;
            break;

          case TimelineSectionTypes.KERNEL_THREAD:
            statistics.SectionSizeKernelThread = data.ReadyPosition;
            break;

          case TimelineSectionTypes.KCS_FULLDATA:
            statistics.SectionSizeKernelCallStacks = data.ReadyPosition;
            break;

          case TimelineSectionTypes.KERNEL_VAL:
            statistics.SectionSizeKernelPerfInfo = data.ReadyPosition;
            break;

          case TimelineSectionTypes.PROFILERSESSIONDATA:
            statistics.SectionSizeProfilerSessionData = data.ReadyPosition;
            break;

          case TimelineSectionTypes.UnresolvedCallTree:
            statistics.SectionSizeUnresolvedCallTree = data.ReadyPosition;
            break;

          case TimelineSectionTypes.SectionHeaders:
            statistics.SectionSizeSectionHeaders = data.ReadyPosition;
            break;
          
          case TimelineSectionTypes.ETWManagedModuleData:
            statistics.SectionSizeETWModuleData = data.ReadyPosition;
            break;
          
          case TimelineSectionTypes.ETWNativeModuleResolveData:
            statistics.SectionSizeETWNativeModuleResolveData = data.ReadyPosition;
            break;
          
          case TimelineSectionTypes.ETWNativeModule:
            statistics.SectionSizeETWNativeModule = data.ReadyPosition;
            break;

          case TimelineSectionTypes.ETWManagedFunctionResolveData:
            statistics.SectionSizeETWManagedFunctionResolveData = data.ReadyPosition;
            break;

          case TimelineSectionTypes.ETWManagedFunctionData:
            statistics.SectionSizeETWManagedFunctionData = data.ReadyPosition;
            break;

          case TimelineSectionTypes.ETWManagedFunction:
            statistics.SectionSizeETWManagedFunction = data.ReadyPosition;
            break;

          case TimelineSectionTypes.ETWManagedModule:
            statistics.SectionSizeETWManagedModule = data.ReadyPosition;
            break;

          // Writes the same field as ETWManagedModule, so when both sections exist, whichever is
          // enumerated later sets the value.
          case TimelineSectionTypes.ETWUnorderedManagedModule:
            statistics.SectionSizeETWManagedModule = data.ReadyPosition;
            break;

          case TimelineSectionTypes.NetRundownProvider:
            statistics.SectionSizeNetRundownProvider = data.ReadyPosition;
            break;

          case TimelineSectionTypes.SystemDiagnosticsMetrics:
            statistics.SectionSizeSystemDiagnosticsMetrics = data.ReadyPosition;
            break;

          case TimelineSectionTypes.COUNTERDATA:
            statistics.SectionSizeCountersEvents = data.ReadyPosition;
            break;

          case TimelineSectionTypes.DebuggerWorkerMainEvents:
            statistics.SectionSizeDebuggerWorkerEvents = data.ReadyPosition;
            break;
          case TimelineSectionTypes.EventPipeWeakSequencePoints:
            statistics.SectionSizeEventPipeSequencePoints = data.ReadyPosition;
            break;
          case TimelineSectionTypes.MONOEVENTTYPES:
            statistics.SectionSizeMonoEvents = data.ReadyPosition;
            break;
          // These named types, and any type not listed anywhere in the switch, have no field of
          // their own; they count only toward the total.
          case TimelineSectionTypes.OptionalSection:
          case TimelineSectionTypes.ETWManagedModuleProfile:
          case TimelineSectionTypes.KERNEL_PROCESS:
          case TimelineSectionTypes.KCS_CALLGROUP:
          case TimelineSectionTypes.KERNEL_IMAGE:
          case TimelineSectionTypes.KERNEL_IMAGE_UNORDERED:
          case TimelineSectionTypes.ETWUnorderedManagedModuleProfile:
          case TimelineSectionTypes.ETWNativeModuleProfile:
          case TimelineSectionTypes.ETWUnorderedNativeModuleProfile:
          case TimelineSectionTypes.ETWUnorderedNativeModule:
          case TimelineSectionTypes.SampleEventPipeHeader:
          case TimelineSectionTypes.SAMPLEDATA:
          case TimelineSectionTypes.COMPLETEDATA:
          case TimelineSectionTypes.CACHEDATA:
          case TimelineSectionTypes.TIMESTAMPDATA:
          case TimelineSectionTypes.ETWDATATHREADED:
          case TimelineSectionTypes.ETWDATATHREADEDPROFILING:
          case TimelineSectionTypes.ILINEDATA:
          case TimelineSectionTypes.KERNEL_COLLECTION_SETTINGS:
          case TimelineSectionTypes.KERNEL_CS_NUM_TUPLES:
          case TimelineSectionTypes.KERNEL_CS_MODULES:
          case TimelineSectionTypes.KERNEL_CS_FUNCS:
          case TimelineSectionTypes.KERNEL_CS_OFFSETS:
          case TimelineSectionTypes.KERNEL_CS_TUPLES:
          case TimelineSectionTypes.KERNEL_CS_ROOTS:
          case TimelineSectionTypes.KERNEL_CS_CHILD_REFS:
          default:
            // Empty sections pass silently; a warning is logged only when the section holds data
            // that no field records.
            if (data.ReadyPosition != 0)
              ourLogger.Warn($"no statistics for section {(TimelineSectionTypes)mmsReader.Current.Type}:{mmsReader.Current.Version}");
            break;
        }
      }
    }

  }
}
