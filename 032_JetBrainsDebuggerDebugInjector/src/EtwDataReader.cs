/*
 * Reads debugger IPC start and stop events from a streaming storage that an event collector fills.
 * The constructor takes the storage and opens a reader on its service section. The caller first
 * polls TryProcessServiceSection until session metadata arrives; that call looks for the runtime
 * section and builds its reader. Only then may TryReadEvent be called, because it reads from that
 * runtime reader. TryReadEvent drains ready runtime events first and then scans service events for
 * a session stop, so it can report the end.
 */
using System;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using EventId = JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntime.V16.EventId;
using ServiceEvents = DPA.Core.DataCollector.Dal.V2.Service;
using RuntimeEvents = DPA.Core.DataCollector.Dal.V2.DotNetRuntime;

namespace JetBrains.Debugger.DebugInjector;

[UsedImplicitly]
public class DataReader
{
  [NotNull]
  private readonly IStreamingStorage myEtwStreamingStorage;
  /// <summary>
  /// Taken once from the streaming storage under the reader's lifetime; FindRuntimeSection
  /// enumerates its sections.
  /// </summary>
  private IMemoryMappedStorage myStorage;
  /// <summary>
  /// Stays null until FindRuntimeSection finds a runtime section, and TryReadEvent reads it without
  /// a check.
  /// </summary>
  private SectionParserStreamReader<RuntimeEvents.OneEventBuffer, RuntimeEvents.Parser> myDotNetRuntimeSectionReader;
  /// <summary>
  /// Created in the constructor; TryProcessServiceSection and TryReadEvent both advance this one
  /// reader.
  /// </summary>
  private OptionalSectionParserStreamReader<ServiceEvents.OneEventBuffer, ServiceEvents.Parser> myServiceSectionReader;
  private readonly Lifetime myLifetime;

  public DataReader(Lifetime lifetime, [NotNull] IStreamingStorage etwStreamingStorage)
  {
    myLifetime = lifetime;
    // Fails fast, before any storage is taken.
    myEtwStreamingStorage = etwStreamingStorage ?? throw new ArgumentNullException(nameof(etwStreamingStorage));
    AttachStreaming();
  }

  private void AttachStreaming()
  {
    ourLogger.Verbose("Attaching streaming");
    // The storage is bound to myLifetime, so it is released when the reader's lifetime ends.
    myStorage = myEtwStreamingStorage.TakeStorage(myLifetime);
    myServiceSectionReader = new OptionalSectionParserStreamReader<ServiceEvents.OneEventBuffer, ServiceEvents.Parser>(myLifetime, myStorage, TimelineSectionTypes.SERVICE, 1);
  }

  private bool FindRuntimeSection()
  {
    // The enumeration gets a child lifetime that ends when the method returns. The section reader
    // built below uses myLifetime, so it outlives the enumeration.
    using var enumeratorLifetime = Lifetime.Define(myLifetime, "GlobalMmsSectionEnumerator");
    var sectionsEnumerator = myStorage.LoadSections(enumeratorLifetime.Lifetime);
    while (sectionsEnumerator.MoveNext())
    {
      // Both types are compared as ushort, and the first matching section wins.
      if ((ushort)sectionsEnumerator.Current.Type == (ushort)TimelineSectionTypes.DotNetRuntime)
      {
        myDotNetRuntimeSectionReader = new SectionParserStreamReader<RuntimeEvents.OneEventBuffer, RuntimeEvents.Parser>(myLifetime, sectionsEnumerator.Current.CreateSection(myLifetime));
        return true;
      }
    }
    // The storage had no runtime section, so the caller sees isStarted as false and reads no
    // events.
    return false;
  }

  /// <summary>
  /// Returns true once a metadata telemetry event is met, and false when none is ready yet, so the
  /// caller retries. Only a metadata telemetry event sets isStarted, and only if the runtime
  /// section exists. Option and start info events are skipped and reading goes on.
  /// </summary>
  public bool TryProcessServiceSection(out bool isStarted)
  {
    isStarted = false;
    while (myServiceSectionReader.TryProcessEvent())
    {
      // Event ids not named below fall through the switch and are skipped, just like options and
      // start info.
      switch (myServiceSectionReader.Buffer.EventId)
      {
        case Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionMetadataTelemetryV3:
        case Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionMetadataTelemetryProcessCommandLineV1:
          isStarted = FindRuntimeSection();
          return true;
        case Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionOptions:
        case Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionStartInfo:
          break;
        // Device characteristics ends the wait with isStarted still false, so the caller stops
        // without reading events.
        case Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionMetadataTelemetryDeviceCharacteristicsV1:
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// The next debugger IPC start or end event of the runtime section, or null when none is ready yet. The end
  /// is reached when the runtime section is drained and the collector has reported its session's stop.
  /// </summary>
  public DebuggerEvent? TryReadEvent(out bool reachedEnd)
  {
    reachedEnd = false;
    // Runtime events other than the two debugger IPC ids are read and dropped.
    while (myDotNetRuntimeSectionReader.TryReadNextEvent())
    {
      var buffer = myDotNetRuntimeSectionReader.Buffer;
      switch (buffer.EventId)
      {
        case EventId.DebugIPCEvent_StartId23:
          // The time and thread come from the event's system data, and the activity id comes from
          // its payload.
          return new DebuggerEvent(buffer.SystemData.Tick, buffer.EventId, buffer.SystemData.ThreadId, buffer.DebugIPCEvent_StartId23.ActivityId);
        case EventId.DebugIPCEvent_StopId24:
          return new DebuggerEvent(buffer.SystemData.Tick, buffer.EventId, buffer.SystemData.ThreadId, buffer.DebugIPCEvent_StopId24.ActivityId);
      }
    }
    // This runs only once the runtime section has nothing ready. It drains every pending service
    // event, but only the two stop ids have any effect.
    while (myServiceSectionReader.TryProcessEvent())
      if (myServiceSectionReader.Buffer.EventId is Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionStopId3
          or Timeline.EventLog.Converter.Events.ManifestBased.ProfilerSessionDataProvider.EventId.SessionStopId12V1)
        reachedEnd = true;
    // Null means either nothing is ready or the end was reached; reachedEnd tells the two apart.
    return null;
  }

  private static readonly ILogger ourLogger = Logger.GetLogger<DataReader>();
}

/// <summary>
/// Timestamp holds the raw event tick, which the stoppage provider subtracts from
/// Stopwatch.GetTimestamp.
/// </summary>
public readonly record struct DebuggerEvent(
  ulong Timestamp,
  EventId Type,
  uint ThreadID,
  Guid ActivityID
);
