/*
 * Declares the reflection-bound Rd model shared by the ends of the monitoring protocol, plus small
 * data types carried inside its properties. Properties hold settings and state, signals carry
 * one-off notifications, and calls start sessions. Maps hold processing scopes per build
 * configuration, along with id-keyed tables of strings and code locations. The per-scope issue
 * maps that the persistence classes fill, such as ActualSqlCommandCountIssues, live on
 * DpaProtocolProcessingScope, which is the value type of ProcessingScopes.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing.Impl;
using DPA.Core.Storage.Dal;
using DPA.Monitoring.Counters;
using JetBrains.Annotations;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Transforms;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core
{
  /// <summary>
  /// Marked RdModel and derived from RdReflectionBindableBase, so the Rd reflection layer binds its
  /// get-only members; this class assigns none of them.
  /// </summary>
  [RdModel]
  public class DpaProtocolSolution : RdReflectionBindableBase
  {
    public RdProperty<CollectorControllerMode> CollectorControllerMode { get; }
    public RdProperty<bool> HostIsRunning { get; }
    public RdSignal<Unit> HostDetached { get; }
    public RdSignal<CollectorSessionStopReason> SessionAbortedNotification { get; }
    public RdProperty<bool> DpaEnabled { get;  }
    public RdProperty<FileSystemPath> DatabasePath { get;  }
    public RdProperty<string[]> EnabledTraceCategories { get; }
    public RdMap<BuildConfigurationInfo, DpaProtocolProcessingScope> ProcessingScopes { get;  }
    // After the scopes: a configuration is made active once its scope is in the map, and a binding end gets them in that order.
    public RdProperty<BuildConfigurationInfo?> Configuration { get;  }
    /// <summary>
    /// Lookup tables keyed by typed ids, holding strings and the DAL stack trace, frame, method,
    /// name part, module, sequence point and document records.
    /// </summary>
    public RdMap<StringId, string> Strings { get;  }
    public RdMap<StackTraceId, global::DPA.Core.Storage.Dal.DalStackTrace> StackTraces { get;  }
    public RdMap<StackFrameId, global::DPA.Core.Storage.Dal.DalStackFrame> StackFrames { get;  }
    public RdMap<MethodId, global::DPA.Core.Storage.Dal.DalMethod> Methods { get;  }
    public RdMap<MethodNamePartsId, global::DPA.Core.Storage.Dal.DalMethodNameParts> MethodNameParts { get;  }
    public RdMap<ModuleId, global::DPA.Core.Storage.Dal.DalModule> Modules { get;  }
    public RdMap<SequencePointId, global::DPA.Core.Storage.Dal.DalSequencePoint> SequencePoints { get;  }
    public RdMap<DocumentId, global::DPA.Core.Storage.Dal.DalDocument> Documents { get;  }

    /// <summary>
    /// Each entry pairs an IssueType with a long threshold. The array sits inside a property, so
    /// any change means setting a whole new array.
    /// </summary>
    public RdProperty<IssueThreshold[]> Thresholds { get;  }
    public RdProperty<bool> EnableAllocationsUnderDebugging { get;  }
    public RdProperty<bool> IsOnAutoDisableAspInspections { get;  }
    public RdSignal<bool> IsAutoDisabledAspControllerActionDuration { get;  }
    public RdSignal<bool> IsAutoDisabledAspHandlerDuration { get;  }
    public RdSignal<bool> IsAutoDisabledAspViewComponentDuration { get;  }
    /// <summary>
    /// Together with AutoDisableAspInspectionsFrameSize, this configures the auto-disabling of ASP
    /// inspections, and the three bool signals above report the state for each inspection.
    /// </summary>
    public RdProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get;  }
    public RdProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get;  }
    
    public RdProperty<IssueEnable[]> EnabledInspections { get;  }
    /// <summary>
    /// Nullable, so null is a valid value that is distinct from any timeout.
    /// </summary>
    public RdProperty<TimeSpan?> AspIssuesOutdateTimeout { get;  }
    public RdProperty<FilterState> FilterState { get;  }
    
    public RdList<StringId> LaunchedProcesses { get; }
    /// <summary>
    /// Both calls return Unit: the caller learns of completion or failure but gets no value back.
    /// </summary>
    public RdCall<VsSessionStart, Unit> StartVsSession { get;  }
    public RdCall<ResharperSessionStart, Unit> StartReSharperSession { get;  }  
    public RdProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings { get;  }
    
    public RdProperty<ProtocolMonitoringStartMode> StartMode { get;  }
    
    public RdProperty<bool> ToolwindowAutoOpen { get;  }
    public RdProperty<int> RefreshInterval { get;  }
    
    #region Counter
    public RdProperty<MetricsProviderInfo> MetricsProviderInfo { get;  }
    public RdProperty<CountersProviderInfo[]> EventCountersProviders { get;  }
    public RdProperty<bool> IsEnabledKernelProvider { get;  }   
    public RdProperty<bool> IsEnabledPerformanceHotspotInspection { get;  }
    public RdProperty<bool> IsEnabledUiFreezeInspection { get;  }
    public RdProperty<bool> IsEnabledGcPressureInspection { get;  }   
    public RdProperty<bool> IsEnabledSqlCommandDurationInspection { get; }
    public RdProperty<TimeSpan> SqlCommandDurationInspectionThreshold { get; }

    public RdProperty<TimeSpan> UiFreezeInspectionThreshold { get;  }
    public RdProperty<TimeSpan> PerformanceHotspotInspectionThreshold { get;  }
    public RdProperty<int> GcPressureIssuesCount { get;  }
    public RdProperty<int> UiFreezeIssuesCount { get; }
    public RdProperty<int> PerformanceHotspotIssuesCount { get;  }

    public RdSignal<String> NavigateToMethod { get; }

    #endregion
  }

  [Serializable]
  public record DotTraceParameters(DateTime MaxRequiredTime, string Snapshot, string Name, FunctionUIDm? Function, ModelRange? Range, DotTraceFilterFlags Flags);

  /// <summary>
  /// An immutable pair of an issue type and a long threshold, used as the element type of
  /// Thresholds.
  /// </summary>
  public class IssueThreshold
  {
    public readonly IssueType IssueType;
    public readonly long Threshold;

    public IssueThreshold(IssueType issueType, long threshold)
    {
      IssueType = issueType;
      Threshold = threshold;
    }
  }

  /// <summary>
  /// An immutable pair of an issue type and an on/off flag, used as the element type of
  /// EnabledInspections.
  /// </summary>
  public class IssueEnable
  {
    public readonly IssueType IssueType;
    public readonly bool IsEnabled;

    public IssueEnable(IssueType issueType, bool isEnabled)
    {
      IssueType = issueType;
      IsEnabled = isEnabled;
    }
  }
}
