/*
 * Collects per-session counters for each event type, a duration and a set of section sizes as
 * public fields of a mutable struct, and writes them all to a logger as one multi-line message.
 * Nothing here updates the values; code holding the struct sets the fields directly. Because it is
 * a value type, assigning or passing it by value copies every field, so writes to a copy never
 * reach the original. A default instance has every counter and size at zero and a zero Duration.
 * Log reads the fields in declaration order and emits one "Name=value" line per field.
 */
using System;
using System.Text;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace DPA.Core.Session
{
  /// <summary>
  /// Any field added here also needs a matching line in Log, or it is silently left out of the
  /// logged statistics.
  /// </summary>
  public struct SessionDataStatistics
  {
    // Event count by type
    public long OnModuleLoad;
    public long OnMethodLoad;
    public long OnMethodOffsets;
    public long OnAllocationTick;
    public long OnGcStart;
    public long OnGcStop;
    public long OnGcHeapStat;
    
    public long OnSumEventCounter;
    public long OnMeanEventCounter;

    public long OnCounterRateValuePublished;
    public long OnGaugeValuePublished;
    public long OnHistogramValuePublished;
    public long OnUpDownCounterRateValuePublished;

    /// <summary>
    /// These are plain tallies; nothing here checks that opened and closed, or executing and
    /// executed, stay paired.
    /// </summary>
    public long OnConnectionOpened;
    public long OnConnectionClosed;
    public long OnCommandExecuting;
    public long OnCommandExecuted;
    public long OnCommandDataReaderDisposing;
    
    public long OnAspBeforeEvent;
    public long OnAspNetCoreAfterControllerActionMethod;
    public long OnAspNetCoreAfterHandlerMethod;
    public long OnAspNetCoreAfterViewComponent;
    
    public long OnDebuggerBreak;
    public long OnDebuggerContinue;
    
    public long OnSample;
    public long OnCSwitch;

    public long OnDebugIpcStart;
    public long OnDebugIpcStop;

    public long OnMessageCheckDelay;
    public long OnInputProcessDelay;
    
    /// <summary>
    /// Duration is neither a count nor a size; Log prints it with TimeSpan's default format rather
    /// than as a number.
    /// </summary>
    public TimeSpan Duration;

    // Section sizes
    public long SectionSizeProfilerSessionData;
    /// <summary>
    /// Each section size is a long like the counters, and Log prints it as a raw number with no
    /// unit or formatting.
    /// </summary>
    public long SectionSizeEnvironment;
    public long SectionSizeUnresolvedCallTree;
    public long SectionSizeSectionHeaders;
    public long SectionSizeETWModuleData;
    public long SectionSizeETWNativeModuleResolveData;
    public long SectionSizeETWNativeModule;
    public long SectionSizeETWManagedFunctionResolveData;
    public long SectionSizeETWManagedFunctionData;
    public long SectionSizeETWManagedFunction;
    public long SectionSizeETWManagedModule;
    public long SectionSizeModulePath;
    public long SectionSizeMonoEvents;
    public long SectionSizeNetRundownProvider;
    public long SectionSizeDiagnosticSourceParsedEvents;
    public long SectionSizeSystemDiagnosticsMetrics;
    public long SectionSizeCountersEvents;
    public long SectionSizeDebuggerWorkerEvents;
    public long SectionSizeInputDelays;
    public long SectionSizeKernelThread;
    public long SectionSizeKernelCallStacks;
    public long SectionSizeKernelPerfInfo;
    public long SectionSizeEventPipeSequencePoints;
    /// <summary>
    /// Logged last, after the section sizes; nothing in this struct sums the section fields into
    /// it, so it holds whatever value was set.
    /// </summary>
    public long SnapshotSizeTotalReady;
    
    /// <summary>
    /// Builds a header line followed by one "Name=value" line per field, then hands the whole text
    /// to the logger in a single call at the given level, so the block arrives as one entry.
    /// </summary>
    public void Log(ILogger logger, LoggingLevel level)
    {
      // Returns before any string work when the logger has the level disabled, so a call at a
      // suppressed level costs only this check.
      if(!logger.IsEnabled(level)) return;

      var sb = new StringBuilder();
      sb.AppendLine("Session statistics");
      // nameof ties each label to its field, so renaming a field renames its label; with OnGcStart
      // at 12 the line reads "OnGcStart=12".
      sb.AppendLine($"{nameof(OnModuleLoad)}={OnModuleLoad}");
      sb.AppendLine($"{nameof(OnMethodLoad)}={OnMethodLoad}");
      sb.AppendLine($"{nameof(OnMethodOffsets)}={OnMethodOffsets}");
      sb.AppendLine($"{nameof(OnAllocationTick)}={OnAllocationTick}");
      sb.AppendLine($"{nameof(OnGcStart)}={OnGcStart}");
      sb.AppendLine($"{nameof(OnGcStop)}={OnGcStop}");
      sb.AppendLine($"{nameof(OnGcHeapStat)}={OnGcHeapStat}");
      sb.AppendLine($"{nameof(OnSumEventCounter)}={OnSumEventCounter}");
      sb.AppendLine($"{nameof(OnMeanEventCounter)}={OnMeanEventCounter}");
      sb.AppendLine($"{nameof(OnCounterRateValuePublished)}={OnCounterRateValuePublished}");
      sb.AppendLine($"{nameof(OnGaugeValuePublished)}={OnGaugeValuePublished}");
      sb.AppendLine($"{nameof(OnHistogramValuePublished)}={OnHistogramValuePublished}");
      sb.AppendLine($"{nameof(OnUpDownCounterRateValuePublished)}={OnUpDownCounterRateValuePublished}");
      sb.AppendLine($"{nameof(OnConnectionOpened)}={OnConnectionOpened}");
      sb.AppendLine($"{nameof(OnConnectionClosed)}={OnConnectionClosed}");
      sb.AppendLine($"{nameof(OnCommandExecuting)}={OnCommandExecuting}");
      sb.AppendLine($"{nameof(OnCommandExecuted)}={OnCommandExecuted}");
      sb.AppendLine($"{nameof(OnCommandDataReaderDisposing)}={OnCommandDataReaderDisposing}");
      sb.AppendLine($"{nameof(OnAspBeforeEvent)}={OnAspBeforeEvent}");
      sb.AppendLine($"{nameof(OnAspNetCoreAfterControllerActionMethod)}={OnAspNetCoreAfterControllerActionMethod}");
      sb.AppendLine($"{nameof(OnAspNetCoreAfterHandlerMethod)}={OnAspNetCoreAfterHandlerMethod}");
      sb.AppendLine($"{nameof(OnAspNetCoreAfterViewComponent)}={OnAspNetCoreAfterViewComponent}");
      sb.AppendLine($"{nameof(OnDebuggerBreak)}={OnDebuggerBreak}");
      sb.AppendLine($"{nameof(OnDebuggerContinue)}={OnDebuggerContinue}");
      sb.AppendLine($"{nameof(OnSample)}={OnSample}");
      sb.AppendLine($"{nameof(OnCSwitch)}={OnCSwitch}");
      sb.AppendLine($"{nameof(OnDebugIpcStart)}={OnDebugIpcStart}");
      sb.AppendLine($"{nameof(OnDebugIpcStop)}={OnDebugIpcStop}");
      sb.AppendLine($"{nameof(OnMessageCheckDelay)}={OnMessageCheckDelay}");
      sb.AppendLine($"{nameof(OnInputProcessDelay)}={OnInputProcessDelay}");
      // TimeSpan's default formatting prints hours, minutes and seconds, so 90 seconds appears as
      // "Duration=00:01:30", with days and fractional seconds added only when present.
      sb.AppendLine($"{nameof(Duration)}={Duration}");
      sb.AppendLine($"{nameof(SectionSizeProfilerSessionData)}={SectionSizeProfilerSessionData}");
      sb.AppendLine($"{nameof(SectionSizeEnvironment)}={SectionSizeEnvironment}");
      sb.AppendLine($"{nameof(SectionSizeUnresolvedCallTree)}={SectionSizeUnresolvedCallTree}");
      sb.AppendLine($"{nameof(SectionSizeSectionHeaders)}={SectionSizeSectionHeaders}");
      sb.AppendLine($"{nameof(SectionSizeETWModuleData)}={SectionSizeETWModuleData}");
      sb.AppendLine($"{nameof(SectionSizeETWNativeModuleResolveData)}={SectionSizeETWNativeModuleResolveData}");
      sb.AppendLine($"{nameof(SectionSizeETWNativeModule)}={SectionSizeETWNativeModule}");
      sb.AppendLine($"{nameof(SectionSizeETWManagedFunctionResolveData)}={SectionSizeETWManagedFunctionResolveData}");
      sb.AppendLine($"{nameof(SectionSizeETWManagedFunctionData)}={SectionSizeETWManagedFunctionData}");
      sb.AppendLine($"{nameof(SectionSizeETWManagedFunction)}={SectionSizeETWManagedFunction}");
      sb.AppendLine($"{nameof(SectionSizeETWManagedModule)}={SectionSizeETWManagedModule}");
      sb.AppendLine($"{nameof(SectionSizeModulePath)}={SectionSizeModulePath}");
      sb.AppendLine($"{nameof(SectionSizeMonoEvents)}={SectionSizeMonoEvents}");
      sb.AppendLine($"{nameof(SectionSizeNetRundownProvider)}={SectionSizeNetRundownProvider}");
      sb.AppendLine($"{nameof(SectionSizeDiagnosticSourceParsedEvents)}={SectionSizeDiagnosticSourceParsedEvents}");
      sb.AppendLine($"{nameof(SectionSizeSystemDiagnosticsMetrics)}={SectionSizeSystemDiagnosticsMetrics}");
      sb.AppendLine($"{nameof(SectionSizeCountersEvents)}={SectionSizeCountersEvents}");
      sb.AppendLine($"{nameof(SectionSizeDebuggerWorkerEvents)}={SectionSizeDebuggerWorkerEvents}");
      sb.AppendLine($"{nameof(SectionSizeInputDelays)}={SectionSizeInputDelays}");
      sb.AppendLine($"{nameof(SectionSizeKernelThread)}={SectionSizeKernelThread}");
      sb.AppendLine($"{nameof(SectionSizeKernelCallStacks)}={SectionSizeKernelCallStacks}");
      sb.AppendLine($"{nameof(SectionSizeKernelPerfInfo)}={SectionSizeKernelPerfInfo}");
      sb.AppendLine($"{nameof(SectionSizeEventPipeSequencePoints)}={SectionSizeEventPipeSequencePoints}");
      sb.AppendLine($"{nameof(SnapshotSizeTotalReady)}={SnapshotSizeTotalReady}");
      
      // The text ends with the line break from the last AppendLine, so the message carries a
      // trailing newline.
      logger.Log(level, sb.ToString());
    }
  }
}
