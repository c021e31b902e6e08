/*
 * Records usage statistics for the DPA feature. The constructor creates one event log group and
 * registers every event and field on it. Each public method then logs its caller's values to one
 * of those events, and SessionDataStatistics logs two. Session-scoped events carry an integer
 * activity id taken from a StatisticsSessionId, and GetNewSessionId hands these out from a counter
 * kept in the instance, so events logged for the same session can be matched by that id. Issue and
 * UI events carry an IssueType, sometimes a threshold value, or no field at all, so they are not
 * tied to any session.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DPA.Core.Model;
using DPA.Core.Session;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.UsageStatistics.FUS.Collectors;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;

namespace DPA.Core.ShellComponents
{
  /// <summary>
  /// The attribute registers the class as a counter usages collector, using the instantiation mode
  /// it names. IDpaUsagesCollector is the interface callers use to reach the logging methods below.
  /// No method here filters, aggregates or checks its input: each one passes its arguments straight
  /// to a single registered event.
  /// </summary>
  [CounterUsagesCollector(Instantiation.DemandAnyThreadSafe)]
  public class DpaUsagesCollector : CounterUsagesCollector, IDpaUsagesCollector
  {
    /// <summary>
    /// Every event in this class is registered on this one group, and GetGroup hands it to the base
    /// class.
    /// </summary>
    private readonly EventLogGroup myGroup;
    /// <summary>
    /// The three type parameters fix the order of Log's arguments: execution type, execution mode,
    /// then activity id. RunInitiated must pass them in that same order.
    /// </summary>
    private readonly EventId3<ExecutionType, ExecutionMode, int> myRunInitiatedEvent;
    /// <summary>
    /// Unlike the session-scoped events, this event has no activity id field. It records only the
    /// execution type and the cancel reason, so a cancelled run cannot be joined to a session id.
    /// </summary>
    private readonly EventId2<ExecutionType, DpaCancelReason> myDpaRunCancelledEvent;
    /// <summary>
    /// These three notification events carry no fields and record only that something happened.
    /// </summary>
    private readonly EventId myIssuesNotificationShown;
    private readonly EventId myIssuesFromNotificationOpened;
    private readonly EventId myHelpFromNotificationOpened;
    /// <summary>
    /// The events from here through myAllocationReceived have a single int field, the activity id,
    /// and mark steps in a session's setup and streaming.
    /// </summary>
    private readonly EventId1<int> myChildSessionForked;
    private readonly EventId1<int> myRootSessionForked;
    private readonly EventId1<int> myRootProcessFound;
    private readonly EventId1<int> myStreamingStarted;
    private readonly EventId1<int> myStreamingSessionStartedReceived;
    private readonly EventId1<int> myStreamingRundownStarted;
    private readonly EventId1<int> myStreamingRuntimeStarted;
    private readonly EventId1<int> myAllocationReceived;
    /// <summary>
    /// Suspicion events pair the activity id with an issue type, so counts per issue type can be
    /// split by session.
    /// </summary>
    private readonly EventId2<int, IssueType> mySuspicionCreated;
    private readonly EventId2<int, IssueType> mySuspicionPublished;
    private readonly EventId2<int, IssueType> mySuspicionPrefiltered;
    private readonly EventId2<int, IssueType> mySuspicionOverThreshold;
    /// <summary>
    /// Issue events carry the issue type alone. With no activity id, they can be counted per issue
    /// type but not per session.
    /// </summary>
    private readonly EventId1<IssueType> myIssueActual;
    private readonly EventId1<IssueType> myIssueOverThreshold;
    private readonly EventId1<IssueType> myIssueNotFiltered;
    private readonly EventId1<IssueType> myIssuesSuppressed;
    private readonly EventId1<IssueType> myIssuesNotSuppressed;
    /// <summary>
    /// These are parameterless events for what the user saw in the status bar and the tool window.
    /// </summary>
    private readonly EventId myIssuesShownInStatusBar;
    private readonly EventId myUiShownWithIssuesDetected;
    private readonly EventId1<IssueType> myIssueCallStackOpenedAction;
    private readonly EventId myEtwStartedManually;
    private readonly EventId1<int> myStreamingFailed;
    /// <summary>
    /// Session lifecycle events start here. Each one begins with the activity id, and several add
    /// an enum reason or a collector type as a second field.
    /// </summary>
    private readonly EventId1<int> myRootProcessSessionStart;
    private readonly EventId2<int, SessionCollectorType> mySessionCollectorType;
    private readonly EventId1<int> mySessionDependend;
    private readonly EventId2<int, SessionFinishReason> mySessionFinished;
    private readonly EventId1<int> myChildSessionStart;
    private readonly EventId1<int> myChildMonitoringStarted;
    private readonly EventId2<int, DpaFilterReason> myDpaProcessFiltered;
    private readonly EventId2<int, MonitoringFilterReason> myMonitoringProcessFiltered;
    /// <summary>
    /// In both the cancel event and the stop-reason event, the reason is a plain int rather than an
    /// enum field. StreamingStopReason casts its enum argument to int before logging.
    /// </summary>
    private readonly EventId2<int, int> myStreamingCancelled;
    private readonly EventId1<int> myStreamingFinished;
    private readonly EventId2<int, int> myStreamingStopReason;
    private readonly EventId1<int> myStreamingProcessingCancelled;
    /// <summary>
    /// UI events run from here through myEnableDisabledInspection. Most carry the IssueType of the
    /// issue acted on, the two threshold events also carry a long, and two carry no field.
    /// </summary>
    private readonly EventId myHighlighterAdded;
    private readonly EventId myShowRelatedIssuesAction;
    private readonly EventId1<IssueType> myMarkAsFixedAction;
    private readonly EventId1<IssueType> mySuppressAction;
    private readonly EventId1<IssueType> myCopySummaryAction;
    private readonly EventId1<IssueType> myNavigateToMethodAction;
    private readonly EventId2<IssueType, long> mySetThresholdFromToolWindow;
    private readonly EventId2<IssueType, long> myIgnoreByThresholdAction;
    private readonly EventId1<IssueType> myIgnoreByFilterAction;
    private readonly EventId1<IssueType> myNavigateFromStacktraceAction;
    private readonly EventId1<IssueType> mySelectIssueAction;
    private readonly EventId1<IssueType> myShowIssueHelpAction;
    private readonly EventId1<IssueType> myAutoDisableInspection;
    private readonly EventId1<IssueType> myEnableDisabledInspection;
    /// <summary>
    /// This vararg event reports processing times. LogProcessingPerformance fills its six long
    /// fields below, each in whole milliseconds.
    /// </summary>
    private readonly VarargEventId myPerformanceEvent;
    private readonly LongEventField myPerformanceThreadField;
    private readonly LongEventField myPerformanceOutdating;
    private readonly LongEventField myPerformanceIlHashCalculation;
    private readonly LongEventField myPerformanceAsyncResolver;
    private readonly LongEventField myPerformanceLoading;
    private readonly LongEventField myPerformanceCleaning;
    /// <summary>
    /// Session duration in milliseconds. This single field object is listed in both vararg session
    /// events, so each event carries the duration, and SessionDataStatistics writes the same value
    /// into both.
    /// </summary>
    private readonly RoundedLongEventField mySessionDataFieldDuration;
    /// <summary>
    /// This vararg event holds per-session event counts: the activity id, then the count fields
    /// declared below, then the duration.
    /// </summary>
    private readonly VarargEventId mySessionDataEventsCountsEvent;
    /// <summary>
    /// These are the count fields for mySessionDataEventsCountsEvent, one per kind of collected
    /// event. Each is filled from the SessionDataStatistics property of the same name.
    /// </summary>
    private readonly RoundedLongEventField mySessionDataFieldOnModuleLoad;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodLoad;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodOffsets;
    private readonly RoundedLongEventField mySessionDataFieldOnAllocationTick;
    private readonly RoundedLongEventField mySessionDataFieldOnGcStart;
    private readonly RoundedLongEventField mySessionDataFieldOnGcStop;
    private readonly RoundedLongEventField mySessionDataFieldOnGcHeapStat;
    private readonly RoundedLongEventField mySessionDataFieldOnSumEventCounter;
    private readonly RoundedLongEventField mySessionDataFieldOnMeanEventCounter;
    private readonly RoundedLongEventField mySessionDataFieldOnCounterRateValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnGaugeValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnHistogramValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnUpDownCounterRateValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnConnectionOpened;
    private readonly RoundedLongEventField mySessionDataFieldOnConnectionClosed;
    private readonly RoundedLongEventField mySessionDataFieldOnCommandExecuting;
    private readonly RoundedLongEventField mySessionDataFieldOnCommandExecuted;
    private readonly RoundedLongEventField mySessionDataFieldOnCommandDataReaderDisposing;
    private readonly RoundedLongEventField mySessionDataFieldOnAspBeforeEvent;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterControllerActionMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterHandlerMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterViewComponent;
    private readonly RoundedLongEventField mySessionDataFieldOnDebuggerBreak;
    private readonly RoundedLongEventField mySessionDataFieldOnDebuggerContinue;
    private readonly RoundedLongEventField mySessionDataFieldOnSample;
    private readonly RoundedLongEventField mySessionDataFieldOnCSwitch;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugIpcStart;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugIpcStop;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugExceptionProcessingStart;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugExceptionProcessingStop;
    private readonly RoundedLongEventField mySessionDataFieldOnMessageCheckDelay;
    private readonly RoundedLongEventField mySessionDataFieldOnInputProcessDelay;
    /// <summary>
    /// This vararg event holds a session's data section sizes, followed by the snapshot size and
    /// the duration, and is keyed by activity id.
    /// </summary>
    private readonly VarargEventId mySessionSizesEvent;
    /// <summary>
    /// These are the section-size fields for mySessionSizesEvent, one per section. Each is filled
    /// from the SectionSize property of the same name on SessionDataStatistics.
    /// </summary>
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeProfilerSessionData;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeEnvironment;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeUnresolvedCallTree;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeSectionHeaders;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWModuleData;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWNativeModuleResolveData;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWNativeModule;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWManagedFunctionResolveData;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWManagedFunctionData;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWManagedFunction;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeETWManagedModule;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeModulePath;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeMonoEvents;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeNetRundownProvider;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeDiagnosticSourceParsedEvents;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeSystemDiagnosticsMetrics;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeCountersEvents;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeDebuggerWorkerEvents;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeInputDelays;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeKernelThread;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeKernelCallStacks;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeKernelPerfInfo;
    private readonly RoundedLongEventField mySessionDataFieldSectionSizeEventPipeSequencePoints;
    /// <summary>
    /// The snapshot total size is logged in mySessionSizesEvent after all the section sizes.
    /// </summary>
    private readonly RoundedLongEventField mySessionDataFieldSnapshotSizeTotalReady;
    /// <summary>
    /// Every session-scoped event and both vararg session events share this one field object.
    /// Sharing it means the id is always recorded under the same name, activity_id.
    /// </summary>
    private readonly IntEventField myActivityIdField;
    /// <summary>
    /// This counter backs GetNewSessionId. It starts at 1, so the first id handed out is 1 and no
    /// id issued here is 0. Only GetNewSessionId changes it, and nothing resets it, so ids keep
    /// rising for the lifetime of this instance.
    /// </summary>
    private int myLastActivityId = 1;

    /// <summary>
    /// Builds the whole event schema. Every logging method only calls Log on a field assigned here,
    /// so all fields and events must be created in this constructor before any of them are used.
    /// </summary>
    public DpaUsagesCollector(FeatureUsageLogger featureUsageLogger)
    {
      // Creates the group with id dotnet.dpa, a description, version 6 and the logger that writes
      // the entries. Every event registered below belongs to this group.
      myGroup = new EventLogGroup("dotnet.dpa", "dotnet.dpa description", 6, featureUsageLogger);
      // The activity id field is created before any event so that every session-scoped event below
      // can reuse it.
      myActivityIdField = EventFields.Int("activity_id", "Activity Id");
      // Every event that reports an issue type shares this enum field, so IssueType values are
      // always recorded under issue_type_id.
      var issueTypeIdField = EventFields.Enum<IssueType>("issue_type_id", "IssueType Id");
      // The two threshold events share this field and log the new threshold under threshold_value
      // as an exact long, not a rounded one.
      var thresholdValueField = EventFields.Long("threshold_value", "Threshold Metric Value");

      // The field arguments are listed in the same order as the generic parameters (type, mode,
      // activity id), and that order fixes how Log matches its arguments to fields.
      myRunInitiatedEvent = myGroup.RegisterEvent<ExecutionType, ExecutionMode, int>("initiated", "DPA is enabled and present, Rider or VS is about to run a program and DPA run monitor is triggered", 
        EventFields.Enum<ExecutionType>("type", "run or debug"), EventFields.Enum<ExecutionMode>("mode", "session execution mode"), myActivityIdField);
      // This type field is a new instance rather than one shared with the initiated event, but it
      // has the same name and enum type. Both events therefore record the execution type under the
      // key type.
      myDpaRunCancelledEvent = myGroup
        .RegisterEvent<ExecutionType, DpaCancelReason>("cancelled", "DPA is disabled", 
          EventFields.Enum<ExecutionType>("type", "run or debug"), EventFields.Enum<DpaCancelReason>("reason", "Cancel reason"));
      // RegisterEvent without type arguments returns a plain EventId, whose Log takes no
      // arguments.
      myIssuesNotificationShown = myGroup.RegisterEvent("IssuesNotificationShown", "After run found issues notification shown");
      myIssuesFromNotificationOpened = myGroup.RegisterEvent("IssuesFromNotificationOpened", "User opened issues from issues notification");
      myHelpFromNotificationOpened = myGroup.RegisterEvent("HelpFromNotificationOpened", "User opened help from issues notification");
      
      // Both fork events are logged by their methods with the id of the newly started session.
      myChildSessionForked = myGroup.RegisterEvent<int>("ChildSessionForked", "Sessions controller is starting new session for child process", 
        myActivityIdField);
      myRootSessionForked = myGroup.RegisterEvent<int>("RootSessionForked", "Sessions controller is starting new session for alternative root process", 
        myActivityIdField);
      // The string id RootFound is what the log stores. It is not the field name or the method
      // name RootProcessFound.
      myRootProcessFound = myGroup.RegisterEvent<int>("RootFound", "found root process to attach to", myActivityIdField);
      // The streaming events from here to myStreamingRuntimeStarted each take only the activity id
      // and mark successive points in processing a collector's stream.
      myStreamingStarted = myGroup.RegisterEvent<int>("StreamingStarted", "started processing mms streaming from collector", 
        myActivityIdField);
      // StreamingSessionStartedReceived logs this event, but it is stored under the id
      // StreamingHeaderReceived.
      myStreamingSessionStartedReceived = myGroup.RegisterEvent<int>("StreamingHeaderReceived", "header was successfully received (collector has started processing)", 
        myActivityIdField);
      myStreamingRundownStarted = myGroup.RegisterEvent<int>("RundownStarted", "started processing rundown events", 
        myActivityIdField);
      myStreamingRuntimeStarted = myGroup.RegisterEvent<int>("RuntimeStarted", "started processing runtime events", 
        myActivityIdField);
      // The description says this fires once per session. Nothing in this class limits it to one
      // call, so that depends on whoever calls AllocationReceived.
      myAllocationReceived = myGroup.RegisterEvent<int>("AllocationReceived", "A backend received AllocationTick event from a running/debugged program. It is fired once for a session", myActivityIdField);
      // All four suspicion events use the same two shared fields, so each entry is (activity id,
      // issue type).
      mySuspicionCreated = myGroup.RegisterEvent<int, IssueType>("SuspicionCreated", "After the session is finished there one or more inspectors that created a suspicion", myActivityIdField, issueTypeIdField);
      mySuspicionPublished = myGroup.RegisterEvent<int, IssueType>("SuspicionPublished", "Suspicion is published, so it will create/update issue", myActivityIdField, issueTypeIdField);
      mySuspicionOverThreshold = myGroup.RegisterEvent<int, IssueType>("SuspicionOverThreshold", "Exists suspicions that is over threshold and should be displayed if user doesn't filter it", myActivityIdField, issueTypeIdField);
      mySuspicionPrefiltered = myGroup.RegisterEvent<int, IssueType>("SuspicionPrefiltered", "Exists suspicions that was found in actual issues", myActivityIdField, issueTypeIdField);
      // The five issue events registered here each log a single IssueType and no session id.
      myIssueActual = myGroup.RegisterEvent<IssueType>("IssuesActual", "Exists actual issues (suspicion isn't missed)", issueTypeIdField);
      myIssueOverThreshold = myGroup.RegisterEvent<IssueType>("IssuesOverThreshold", "Exists issues over threshold (by threshold filter)", issueTypeIdField);
      myIssueNotFiltered = myGroup.RegisterEvent<IssueType>("IssuesNotFiltered", "Exists not filtered issues (by filter from settings panel)", issueTypeIdField);
      myIssuesSuppressed = myGroup.RegisterEvent<IssueType>("IssuesSuppressed", "Exists issues, that was suppressed (by SuppressMessage attribute)", issueTypeIdField);
      myIssuesNotSuppressed = myGroup.RegisterEvent<IssueType>("IssuesNotSuppressed", "Exists issues, that is not suppressed (by SuppressMessage attribute)", issueTypeIdField);
      
      // This event and the next carry no fields. They count moments when issues were already
      // present and visible.
      myIssuesShownInStatusBar = myGroup.RegisterEvent("IssuesShownInStatusBar", "User opened a solution and DPA had shown red triangle in status bar");
      myUiShownWithIssuesDetected = myGroup.RegisterEvent("UiShownWithIssuesDetected", "User opened DPA tool window while there were one or more issues in it");
      myEtwStartedManually = myGroup.RegisterEvent("EtwStartedManually", "Etw host is running manually by user");
      // Unlike the parameterless events around it, this one is registered with the activity id.
      myStreamingFailed = myGroup.RegisterEvent<int>("StreamingFailed", 
        "streaming processing is failed (some problem with mms)", myActivityIdField);
      // The grid, highlighter and details-view action events from here on reuse issueTypeIdField,
      // except for the two threshold events and the two parameterless ones.
      myIssueCallStackOpenedAction = myGroup.RegisterEvent<IssueType>("IssueCallStackOpenedAction", "\"Show callstack\" action from issues grid menu", issueTypeIdField);
      myHighlighterAdded = myGroup.RegisterEvent("HighlighterAdded", "Highlighting service adds highlighter to document (document is opened and user can see the highlighter)");
      myShowRelatedIssuesAction = myGroup.RegisterEvent("ShowRelatedIssuesAction", "\"View memory allocation issues\" action from highlighter menu");
      myMarkAsFixedAction = myGroup.RegisterEvent<IssueType>("MarkAsFixedAction", "\"Ignore->Mark as Fixed\" action from issues grid menu", issueTypeIdField);
      mySuppressAction = myGroup.RegisterEvent<IssueType>("SuppressAction", "\"Suppress memory allocation issues\" action from highlighter menu", issueTypeIdField);
      myCopySummaryAction = myGroup.RegisterEvent<IssueType>("CopySummaryAction", "\"Copy summary\" action from issues grid menu", issueTypeIdField);
      myNavigateToMethodAction = myGroup.RegisterEvent<IssueType>("NavigateToMethodAction", "\"Navigate to Method\" action from issues grid menu", issueTypeIdField);
      // This event has two fields, issue type then threshold value, and SetThresholdFromToolWindow
      // passes them in that order.
      mySetThresholdFromToolWindow = myGroup.RegisterEvent<IssueType, long>("SetThresholdFromToolWindow", "\"Set New Threshold\" from threshold tool window", issueTypeIdField, thresholdValueField);
      myIgnoreByThresholdAction = myGroup.RegisterEvent<IssueType, long>("IgnoreByThresholdAction", "\"Ignore->Set New Threshold\" action from issues grid menu", issueTypeIdField, thresholdValueField);
      myIgnoreByFilterAction = myGroup.RegisterEvent<IssueType>("IgnoreByFilterAction", "\"Ignore->Exclude from Issue list\" action from issues grid menu", issueTypeIdField);
      myNavigateFromStacktraceAction = myGroup.RegisterEvent<IssueType>("NavigateFromStacktraceAction", "Navigate from stacktrace in details view", issueTypeIdField);
      mySelectIssueAction = myGroup.RegisterEvent<IssueType>("SelectIssueAction", "Select issue in grid", issueTypeIdField);
      myShowIssueHelpAction = myGroup.RegisterEvent<IssueType>("ShowIssueHelpAction", "Show issue help from details view", issueTypeIdField);
      myAutoDisableInspection = myGroup.RegisterEvent<IssueType>("AutoDisableInspection", "Inspection was automatically disabled", issueTypeIdField);
      myEnableDisabledInspection = myGroup.RegisterEvent<IssueType>("EnableDisabledInspection", "Inspection was enabled after automatically disabled", issueTypeIdField);
      
      // From here the session lifecycle events are keyed by the activity id. Those with a reason
      // or a collector type add an enum field that is created inline.
      myRootProcessSessionStart = myGroup.RegisterEvent<int>("RootProcessSessionStart", "Session is started from VS root", myActivityIdField);
      mySessionCollectorType = myGroup.RegisterEvent<int, SessionCollectorType>("SessionCollectorType", "Used collector type",
        myActivityIdField, EventFields.Enum<SessionCollectorType>("type", "collector type"));
      // SessionDependend is the event id stored in the log and also the method name. Renaming the
      // string changes the key under which these entries are recorded.
      mySessionDependend = myGroup.RegisterEvent<int>("SessionDependend", "Session is started as dendend", myActivityIdField);
      mySessionFinished = myGroup.RegisterEvent<int, SessionFinishReason>("SessionFinished", "Session finished", 
        myActivityIdField, EventFields.Enum<SessionFinishReason>("reason", "finish reason"));
      myChildSessionStart = myGroup.RegisterEvent<int>("ChildSessionStart", "Session is started as child", myActivityIdField);
      myChildMonitoringStarted = myGroup.RegisterEvent<int>("ChildMonitoringStarted", "Childs monitoring is started", myActivityIdField);
      // Filtering has two separate events with different reason enums. Which one a caller uses
      // depends on whether a DPA session or a monitoring session was filtered out.
      myDpaProcessFiltered = myGroup.RegisterEvent<int, DpaFilterReason>("DpaProcessFiltered", "DPA session is filtered out", 
        myActivityIdField, EventFields.Enum<DpaFilterReason>("reason", "filter reason"));
      myMonitoringProcessFiltered = myGroup.RegisterEvent<int, MonitoringFilterReason>("MonitoringProcessFiltered", 
        "Monitoring session is filtered out", myActivityIdField, EventFields.Enum<MonitoringFilterReason>("reason", "filter reason"));
      // The reason is an int field, so StreamingCancelled logs whatever int its caller passes,
      // without any enum mapping.
      myStreamingCancelled = myGroup.RegisterEvent<int, int>("StreamingCancelled", "Streaming has been cancelled", myActivityIdField,
        EventFields.Int("reason", "cancel reason"));
      myStreamingFinished = myGroup.RegisterEvent<int>("StreamingFinished", "Streaming has been finished", myActivityIdField);
      // The stop reason is also an int field. StreamingStopReason fills it by casting a
      // CollectorSessionStopReason to its numeric value.
      myStreamingStopReason = myGroup.RegisterEvent<int, int>("StreamingStopReason", "Streaming stop reason", myActivityIdField,
        EventFields.Int("reason", "stop reason"));
      // This event has the same description as StreamingCancelled, but it has its own id and no
      // reason field. Only the event id tells the two apart in the log.
      myStreamingProcessingCancelled = myGroup.RegisterEvent<int>("StreamingProcessingCancelled", 
        "Streaming has been cancelled", myActivityIdField);

      // The performance fields must exist before the vararg event that lists them. Each one
      // records milliseconds as a plain long.
      myPerformanceThreadField = EventFields.Long("thread_ms", "dpa thread total time in ms");
      myPerformanceOutdating = EventFields.Long("outdating_ms", "dpa thread outdating time in ms");
      myPerformanceIlHashCalculation = EventFields.Long("il_hash_ms", "dpa thread il hash calculation time in ms");
      myPerformanceAsyncResolver = EventFields.Long("async_ms", "dpa thread async methods joining time in ms");
      myPerformanceLoading = EventFields.Long("loading_ms", "dpa thread loading time in ms");
      myPerformanceCleaning = EventFields.Long("cleaning_ms", "dpa thread cleaning time in ms");

      // A vararg event takes its values as field.With(value) pairs when logged.
      // LogProcessingPerformance supplies all six in one entry.
      myPerformanceEvent = myGroup.RegisterVarargEvent("ProcessingPerformance", "dpa processing performance description", 
        myPerformanceThreadField, myPerformanceOutdating, myPerformanceIlHashCalculation, myPerformanceAsyncResolver, myPerformanceLoading, myPerformanceCleaning);

      // Count fields for the event-count vararg event. The first string argument is the key
      // written to the log and the second is its description.
      mySessionDataFieldOnModuleLoad = EventFields.RoundedLong("OnModuleLoad", "OnModuleLoad events count");
      mySessionDataFieldOnMethodLoad = EventFields.RoundedLong("OnMethodLoad", "OnMethodLoad events count");
      mySessionDataFieldOnMethodOffsets = EventFields.RoundedLong("OnMethodOffsets", "OnMethodOffsets events count");
      mySessionDataFieldOnAllocationTick = EventFields.RoundedLong("OnAllocationTick", "OnAllocationTick events count");
      mySessionDataFieldOnGcStart = EventFields.RoundedLong("OnGcStart", "OnGcStart events count");
      mySessionDataFieldOnGcStop = EventFields.RoundedLong("OnGcStop", "OnGcStop events count");
      mySessionDataFieldOnGcHeapStat = EventFields.RoundedLong("OnGcHeapStat", "OnGcHeapStat events count");
      mySessionDataFieldOnSumEventCounter = EventFields.RoundedLong("OnSumEventCounter", "OnSumEventCounter events count");
      mySessionDataFieldOnMeanEventCounter = EventFields.RoundedLong("OnMeanEventCounter", "OnMeanEventCounter events count");
      mySessionDataFieldOnCounterRateValuePublished = EventFields.RoundedLong("OnCounterRateValuePublished", "OnCounterRateValuePublished events count");
      mySessionDataFieldOnGaugeValuePublished = EventFields.RoundedLong("OnGaugeValuePublished", "OnGaugeValuePublished events count");
      mySessionDataFieldOnHistogramValuePublished = EventFields.RoundedLong("OnHistogramValuePublished", "OnHistogramValuePublished events count");
      mySessionDataFieldOnUpDownCounterRateValuePublished = EventFields.RoundedLong("OnUpDownCounterRateValuePublished", "OnUpDownCounterRateValuePublished events count");
      mySessionDataFieldOnConnectionOpened = EventFields.RoundedLong("OnConnectionOpened", "OnConnectionOpened events count");
      mySessionDataFieldOnConnectionClosed = EventFields.RoundedLong("OnConnectionClosed", "OnConnectionClosed events count");
      mySessionDataFieldOnCommandExecuting = EventFields.RoundedLong("OnCommandExecuting", "OnCommandExecuting events count");
      mySessionDataFieldOnCommandExecuted = EventFields.RoundedLong("OnCommandExecuted", "OnCommandExecuted events count");
      mySessionDataFieldOnCommandDataReaderDisposing = EventFields.RoundedLong("OnCommandDataReaderDisposing", "OnCommandDataReaderDisposing events count");
      mySessionDataFieldOnAspBeforeEvent = EventFields.RoundedLong("OnAspBeforeEvent", "OnAspBeforeEvent events count");
      mySessionDataFieldOnAspNetCoreAfterControllerActionMethod = EventFields.RoundedLong("OnAspNetCoreAfterControllerActionMethod", "OnAspNetCoreAfterControllerActionMethod events count");
      mySessionDataFieldOnAspNetCoreAfterHandlerMethod = EventFields.RoundedLong("OnAspNetCoreAfterHandlerMethod", "OnAspNetCoreAfterHandlerMethod events count");
      mySessionDataFieldOnAspNetCoreAfterViewComponent = EventFields.RoundedLong("OnAspNetCoreAfterViewComponent", "OnAspNetCoreAfterViewComponent events count");
      mySessionDataFieldOnDebuggerBreak = EventFields.RoundedLong("OnDebuggerBreak", "OnDebuggerBreak events count");
      mySessionDataFieldOnDebuggerContinue = EventFields.RoundedLong("OnDebuggerContinue", "OnDebuggerContinue events count");
      mySessionDataFieldOnSample = EventFields.RoundedLong("OnSample", "OnSample events count");
      mySessionDataFieldOnCSwitch = EventFields.RoundedLong("OnCSwitch", "OnCSwitch events count");
      mySessionDataFieldOnDebugIpcStart = EventFields.RoundedLong("OnDebugIpcStart", "OnDebugIpcStart events count");
      mySessionDataFieldOnDebugIpcStop = EventFields.RoundedLong("OnDebugIpcStop", "OnDebugIpcStop events count");
      mySessionDataFieldOnDebugExceptionProcessingStart = EventFields.RoundedLong("OnDebugExceptionProcessingStart", "OnDebugExceptionProcessingStart events count");
      mySessionDataFieldOnDebugExceptionProcessingStop = EventFields.RoundedLong("OnDebugExceptionProcessingStop", "OnDebugExceptionProcessingStop events count");
      mySessionDataFieldOnMessageCheckDelay = EventFields.RoundedLong("OnMessageCheckDelay", "OnMessageCheckDelay events count");
      mySessionDataFieldOnInputProcessDelay = EventFields.RoundedLong("OnInputProcessDelay", "OnInputProcessDelay events count");
      // The duration field is created once here and listed in both vararg events registered below.
      mySessionDataFieldDuration = EventFields.RoundedLong("Duration", "session duration in ms");
      // Section-size fields, each named after the data section whose size it records.
      mySessionDataFieldSectionSizeProfilerSessionData = EventFields.RoundedLong("SectionSizeProfilerSessionData", "ProfilerSessionData section size");
      mySessionDataFieldSectionSizeEnvironment = EventFields.RoundedLong("SectionSizeEnvironment", "Environment section size");
      mySessionDataFieldSectionSizeUnresolvedCallTree = EventFields.RoundedLong("SectionSizeUnresolvedCallTree", "UnresolvedCallTree section size");
      mySessionDataFieldSectionSizeSectionHeaders = EventFields.RoundedLong("SectionSizeSectionHeaders", "SectionHeaders section size");
      mySessionDataFieldSectionSizeETWModuleData = EventFields.RoundedLong("SectionSizeETWModuleData", "ETWModuleData section size");
      mySessionDataFieldSectionSizeETWNativeModuleResolveData = EventFields.RoundedLong("SectionSizeETWNativeModuleResolveData", "ETWNativeModuleResolveData section size");
      mySessionDataFieldSectionSizeETWNativeModule = EventFields.RoundedLong("SectionSizeETWNativeModule", "ETWNativeModule section size");
      mySessionDataFieldSectionSizeETWManagedFunctionResolveData = EventFields.RoundedLong("SectionSizeETWManagedFunctionResolveData", "ETWManagedFunctionResolveData section size");
      mySessionDataFieldSectionSizeETWManagedFunctionData = EventFields.RoundedLong("SectionSizeETWManagedFunctionData", "ETWManagedFunctionData section size");
      mySessionDataFieldSectionSizeETWManagedFunction = EventFields.RoundedLong("SectionSizeETWManagedFunction", "ETWManagedFunction section size");
      mySessionDataFieldSectionSizeETWManagedModule = EventFields.RoundedLong("SectionSizeETWManagedModule", "ETWManagedModule section size");
      mySessionDataFieldSectionSizeModulePath = EventFields.RoundedLong("SectionSizeModulePath", "ModulePath section size");
      mySessionDataFieldSectionSizeMonoEvents = EventFields.RoundedLong("SectionSizeMonoEvents", "MonoEvents section size");
      mySessionDataFieldSectionSizeNetRundownProvider = EventFields.RoundedLong("SectionSizeNetRundownProvider", "NetRundownProvider section size");
      mySessionDataFieldSectionSizeDiagnosticSourceParsedEvents = EventFields.RoundedLong("SectionSizeDiagnosticSourceParsedEvents", "DiagnosticSourceParsedEvents section size");
      mySessionDataFieldSectionSizeSystemDiagnosticsMetrics = EventFields.RoundedLong("SectionSizeSystemDiagnosticsMetrics", "SystemDiagnosticsMetrics section size");
      mySessionDataFieldSectionSizeCountersEvents = EventFields.RoundedLong("SectionSizeCountersEvents", "CountersEvents section size");
      mySessionDataFieldSectionSizeDebuggerWorkerEvents = EventFields.RoundedLong("SectionSizeDebuggerWorkerEvents", "DebuggerWorkerEvents section size");
      mySessionDataFieldSectionSizeInputDelays = EventFields.RoundedLong("SectionSizeInputDelays", "InputDelays section size");
      mySessionDataFieldSectionSizeKernelThread = EventFields.RoundedLong("SectionSizeKernelThread", "KernelThread section size");
      mySessionDataFieldSectionSizeKernelCallStacks = EventFields.RoundedLong("SectionSizeKernelCallStacks", "KernelCallStacks section size");
      mySessionDataFieldSectionSizeKernelPerfInfo = EventFields.RoundedLong("SectionSizeKernelPerfInfo", "KernelPerfInfo section size");
      mySessionDataFieldSectionSizeEventPipeSequencePoints = EventFields.RoundedLong("SectionSizeEventPipeSequencePoints", "EventPipeSequencePoints section size");
      // The snapshot size is listed in mySessionSizesEvent just before the duration.
      mySessionDataFieldSnapshotSizeTotalReady = EventFields.RoundedLong("SnapshotSizeTotalReady", "snapshot size");
      // Registers the event-count event with the activity id first, then every count field, then
      // the duration. A field not listed here cannot be passed to this event's Log.
      mySessionDataEventsCountsEvent = myGroup.RegisterVarargEvent("SessionEventsCounts", "session data events statistics", myActivityIdField,
        mySessionDataFieldOnModuleLoad, mySessionDataFieldOnMethodLoad, mySessionDataFieldOnMethodOffsets, mySessionDataFieldOnAllocationTick,
        mySessionDataFieldOnGcStart, mySessionDataFieldOnGcStop, mySessionDataFieldOnGcHeapStat, mySessionDataFieldOnSumEventCounter,
        mySessionDataFieldOnMeanEventCounter, mySessionDataFieldOnCounterRateValuePublished, mySessionDataFieldOnGaugeValuePublished,
        mySessionDataFieldOnHistogramValuePublished, mySessionDataFieldOnUpDownCounterRateValuePublished, mySessionDataFieldOnConnectionOpened,
        mySessionDataFieldOnConnectionClosed, mySessionDataFieldOnCommandExecuting, mySessionDataFieldOnCommandExecuted,
        mySessionDataFieldOnCommandDataReaderDisposing, mySessionDataFieldOnAspBeforeEvent, mySessionDataFieldOnAspNetCoreAfterControllerActionMethod, 
        mySessionDataFieldOnAspNetCoreAfterHandlerMethod, mySessionDataFieldOnAspNetCoreAfterViewComponent, mySessionDataFieldOnDebuggerBreak, mySessionDataFieldOnDebuggerContinue,
        mySessionDataFieldOnSample, mySessionDataFieldOnCSwitch, mySessionDataFieldOnDebugIpcStart, mySessionDataFieldOnDebugIpcStop,
        mySessionDataFieldOnDebugExceptionProcessingStart, mySessionDataFieldOnDebugExceptionProcessingStop,
        mySessionDataFieldOnMessageCheckDelay, mySessionDataFieldOnInputProcessDelay, mySessionDataFieldDuration);
      // Registers the sizes event with the activity id, every section-size field, the snapshot
      // size and the duration. This is the second event that includes mySessionDataFieldDuration.
      mySessionSizesEvent = myGroup.RegisterVarargEvent("SessionSizes", "session section sizes statistics", myActivityIdField, mySessionDataFieldSectionSizeProfilerSessionData,
        mySessionDataFieldSectionSizeEnvironment, mySessionDataFieldSectionSizeUnresolvedCallTree, mySessionDataFieldSectionSizeSectionHeaders,
        mySessionDataFieldSectionSizeETWModuleData, mySessionDataFieldSectionSizeETWNativeModuleResolveData, mySessionDataFieldSectionSizeETWNativeModule,
        mySessionDataFieldSectionSizeETWManagedFunctionResolveData, mySessionDataFieldSectionSizeETWManagedFunctionData, mySessionDataFieldSectionSizeETWManagedFunction,
        mySessionDataFieldSectionSizeETWManagedModule, mySessionDataFieldSectionSizeModulePath, mySessionDataFieldSectionSizeMonoEvents, mySessionDataFieldSectionSizeNetRundownProvider,
        mySessionDataFieldSectionSizeDiagnosticSourceParsedEvents, mySessionDataFieldSectionSizeSystemDiagnosticsMetrics, mySessionDataFieldSectionSizeCountersEvents,
        mySessionDataFieldSectionSizeDebuggerWorkerEvents, mySessionDataFieldSectionSizeInputDelays, mySessionDataFieldSectionSizeKernelThread, mySessionDataFieldSectionSizeKernelCallStacks,
        mySessionDataFieldSectionSizeKernelPerfInfo, mySessionDataFieldSectionSizeEventPipeSequencePoints, mySessionDataFieldSnapshotSizeTotalReady, mySessionDataFieldDuration);
    }

    /// <summary>
    /// Each TimeSpan becomes whole milliseconds by casting TotalMilliseconds to long, which drops
    /// the fraction toward zero. For example, 12.7 ms becomes 12 and anything under 1 ms becomes 0.
    /// All six values go into a single log entry, so they can be compared within one processing
    /// pass.
    /// </summary>
    public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning)
    {
      myPerformanceEvent.Log(myPerformanceThreadField.With((long) total.TotalMilliseconds),
        myPerformanceOutdating.With((long) outdating.TotalMilliseconds),
        myPerformanceIlHashCalculation.With((long) ilHash.TotalMilliseconds),
        myPerformanceAsyncResolver.With((long) asyncResolver.TotalMilliseconds),
        myPerformanceLoading.With((long) loading.TotalMilliseconds),
        myPerformanceCleaning.With((long) cleaning.TotalMilliseconds));
    }

    /// <summary>
    /// Writes two log entries for one session, first the event counts and then the section sizes.
    /// Both entries carry the activity id from id and the duration from statistics, so they can be
    /// joined by activity id, and either one alone still shows how long the session ran.
    /// </summary>
    public void SessionDataStatistics(SessionDataStatistics statistics, StatisticsSessionId id)
    {
      // Each pair binds a registered field to the statistics value of the same name. The duration
      // is cut to whole milliseconds in the same way as in LogProcessingPerformance.
      mySessionDataEventsCountsEvent.Log(
        myActivityIdField.With(id.ActivityId),
        mySessionDataFieldOnModuleLoad.With(statistics.OnModuleLoad),
        mySessionDataFieldOnMethodLoad.With(statistics.OnMethodLoad),
        mySessionDataFieldOnMethodOffsets.With(statistics.OnMethodOffsets),
        mySessionDataFieldOnAllocationTick.With(statistics.OnAllocationTick),
        mySessionDataFieldOnGcStart.With(statistics.OnGcStart),
        mySessionDataFieldOnGcStop.With(statistics.OnGcStop),
        mySessionDataFieldOnGcHeapStat.With(statistics.OnGcHeapStat),
        mySessionDataFieldOnSumEventCounter.With(statistics.OnSumEventCounter),
        mySessionDataFieldOnMeanEventCounter.With(statistics.OnMeanEventCounter),
        mySessionDataFieldOnCounterRateValuePublished.With(statistics.OnCounterRateValuePublished),
        mySessionDataFieldOnGaugeValuePublished.With(statistics.OnGaugeValuePublished),
        mySessionDataFieldOnHistogramValuePublished.With(statistics.OnHistogramValuePublished),
        mySessionDataFieldOnUpDownCounterRateValuePublished.With(statistics.OnUpDownCounterRateValuePublished),
        mySessionDataFieldOnConnectionOpened.With(statistics.OnConnectionOpened),
        mySessionDataFieldOnConnectionClosed.With(statistics.OnConnectionClosed),
        mySessionDataFieldOnCommandExecuting.With(statistics.OnCommandExecuting),
        mySessionDataFieldOnCommandExecuted.With(statistics.OnCommandExecuted),
        mySessionDataFieldOnCommandDataReaderDisposing.With(statistics.OnCommandDataReaderDisposing),
        mySessionDataFieldOnAspBeforeEvent.With(statistics.OnAspBeforeEvent),
        mySessionDataFieldOnAspNetCoreAfterControllerActionMethod.With(statistics.OnAspNetCoreAfterControllerActionMethod),
        mySessionDataFieldOnAspNetCoreAfterHandlerMethod.With(statistics.OnAspNetCoreAfterHandlerMethod),
        mySessionDataFieldOnAspNetCoreAfterViewComponent.With(statistics.OnAspNetCoreAfterViewComponent),
        mySessionDataFieldOnDebuggerBreak.With(statistics.OnDebuggerBreak),
        mySessionDataFieldOnDebuggerContinue.With(statistics.OnDebuggerContinue),
        mySessionDataFieldOnSample.With(statistics.OnSample),
        mySessionDataFieldOnCSwitch.With(statistics.OnCSwitch),
        mySessionDataFieldOnDebugIpcStart.With(statistics.OnDebugIpcStart),
        mySessionDataFieldOnDebugIpcStop.With(statistics.OnDebugIpcStop),
        mySessionDataFieldOnDebugExceptionProcessingStart.With(0L),
        mySessionDataFieldOnDebugExceptionProcessingStop.With(0L),
        mySessionDataFieldOnMessageCheckDelay.With(statistics.OnMessageCheckDelay),
        mySessionDataFieldOnInputProcessDelay.With(statistics.OnInputProcessDelay),
        mySessionDataFieldDuration.With((long) statistics.Duration.TotalMilliseconds)
      );
      // This second entry holds the section sizes and the snapshot size. It repeats the activity
      // id and the duration so that it stands on its own.
      mySessionSizesEvent.Log(
        myActivityIdField.With(id.ActivityId),
        mySessionDataFieldSectionSizeProfilerSessionData.With(statistics.SectionSizeProfilerSessionData),
        mySessionDataFieldSectionSizeEnvironment.With(statistics.SectionSizeEnvironment),
        mySessionDataFieldSectionSizeUnresolvedCallTree.With(statistics.SectionSizeUnresolvedCallTree),
        mySessionDataFieldSectionSizeSectionHeaders.With(statistics.SectionSizeSectionHeaders),
        mySessionDataFieldSectionSizeETWModuleData.With(statistics.SectionSizeETWModuleData),
        mySessionDataFieldSectionSizeETWNativeModuleResolveData.With(statistics.SectionSizeETWNativeModuleResolveData),
        mySessionDataFieldSectionSizeETWNativeModule.With(statistics.SectionSizeETWNativeModule),
        mySessionDataFieldSectionSizeETWManagedFunctionResolveData.With(statistics.SectionSizeETWManagedFunctionResolveData),
        mySessionDataFieldSectionSizeETWManagedFunctionData.With(statistics.SectionSizeETWManagedFunctionData),
        mySessionDataFieldSectionSizeETWManagedFunction.With(statistics.SectionSizeETWManagedFunction),
        mySessionDataFieldSectionSizeETWManagedModule.With(statistics.SectionSizeETWManagedModule),
        mySessionDataFieldSectionSizeModulePath.With(statistics.SectionSizeModulePath),
        mySessionDataFieldSectionSizeMonoEvents.With(statistics.SectionSizeMonoEvents),
        mySessionDataFieldSectionSizeNetRundownProvider.With(statistics.SectionSizeNetRundownProvider),
        mySessionDataFieldSectionSizeDiagnosticSourceParsedEvents.With(statistics.SectionSizeDiagnosticSourceParsedEvents),
        mySessionDataFieldSectionSizeSystemDiagnosticsMetrics.With(statistics.SectionSizeSystemDiagnosticsMetrics),
        mySessionDataFieldSectionSizeCountersEvents.With(statistics.SectionSizeCountersEvents),
        mySessionDataFieldSectionSizeDebuggerWorkerEvents.With(statistics.SectionSizeDebuggerWorkerEvents),
        mySessionDataFieldSectionSizeInputDelays.With(statistics.SectionSizeInputDelays),
        mySessionDataFieldSectionSizeKernelThread.With(statistics.SectionSizeKernelThread),
        mySessionDataFieldSectionSizeKernelCallStacks.With(statistics.SectionSizeKernelCallStacks),
        mySessionDataFieldSectionSizeKernelPerfInfo.With(statistics.SectionSizeKernelPerfInfo),
        mySessionDataFieldSectionSizeEventPipeSequencePoints.With(statistics.SectionSizeEventPipeSequencePoints),
        mySessionDataFieldSnapshotSizeTotalReady.With(statistics.SnapshotSizeTotalReady),
        mySessionDataFieldDuration.With((long) statistics.Duration.TotalMilliseconds)
      );
    }

    /// <summary>
    /// Hands out the next activity id by post-increment: the caller gets the current value and the
    /// counter moves on. The first call returns 1, the next 2, and so on. Callers pass the returned
    /// StatisticsSessionId to the session-scoped methods below so that all of one session's events
    /// share its id.
    /// </summary>
    public StatisticsSessionId GetNewSessionId()
    {
      return new StatisticsSessionId(myLastActivityId++);
    }
    
    /// <summary>
    /// Logs the type, the mode and the session's activity id, in the field order fixed at
    /// registration.
    /// </summary>
    public void RunInitiated(ExecutionType type, ExecutionMode executionMode, StatisticsSessionId id)
    {
      myRunInitiatedEvent.Log(type, executionMode, id.ActivityId);
    }

    /// <summary>
    /// No session id is taken or logged here. The entry records only the execution type and why DPA
    /// did not run.
    /// </summary>
    public void DpaRunCancelled(ExecutionType type, DpaCancelReason dpaCancelReason)
    {
      myDpaRunCancelledEvent.Log(type, dpaCancelReason);
    }

    /// <summary>
    /// The event has a single field, so childId's activity id is the value recorded for the fork.
    /// </summary>
    public void ChildSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId)
    {
      myChildSessionForked.Log(childId.ActivityId);
    }

    /// <summary>
    /// This has the same shape as ChildSessionForked but is logged under RootSessionForked, again
    /// with the new session's activity id.
    /// </summary>
    public void RootSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId)
    {
      myRootSessionForked.Log(childId.ActivityId);
    }

    /// <summary>
    /// Logged under the event id RootFound.
    /// </summary>
    public void RootProcessFound(StatisticsSessionId id)
    {
      myRootProcessFound.Log(id.ActivityId);
    }

    /// <summary>
    /// Marks a session started from a root process, keyed by its activity id.
    /// </summary>
    public void RootProcessSessionStart(StatisticsSessionId id)
    {
      myRootProcessSessionStart.Log(id.ActivityId);
    }

    /// <summary>
    /// Pairs the activity id with the collector type used for the session.
    /// </summary>
    public void SessionCollectorType(StatisticsSessionId id, SessionCollectorType type)
    {
      mySessionCollectorType.Log(id.ActivityId, type);
    }

    /// <summary>
    /// Records that the session started as a dependent one, keyed by its activity id.
    /// </summary>
    public void SessionDependend(StatisticsSessionId id)
    {
      mySessionDependend.Log(id.ActivityId);
    }

    /// <summary>
    /// Records why the session ended, keyed by its activity id. The reason enum is logged as an
    /// enum field.
    /// </summary>
    public void SessionFinished(StatisticsSessionId id, SessionFinishReason reason)
    {
      mySessionFinished.Log(id.ActivityId, reason);
    }

    /// <summary>
    /// Records that the session started as a child, keyed by its activity id.
    /// </summary>
    public void ChildSessionStart(StatisticsSessionId id)
    {
      myChildSessionStart.Log(id.ActivityId);
    }

    public void ChildMonitoringStarted(StatisticsSessionId id)
    {
      myChildMonitoringStarted.Log(id.ActivityId);
    }

    /// <summary>
    /// DPA filtering and monitoring filtering are separate events with different reason enums. This
    /// method reports DPA filtering.
    /// </summary>
    public void DpaProcessFiltered(StatisticsSessionId id, DpaFilterReason dpaFilterReason)
    {
      myDpaProcessFiltered.Log(id.ActivityId, dpaFilterReason);
    }

    /// <summary>
    /// This method reports monitoring filtering through its own event, so counts are kept apart
    /// from DPA filtering.
    /// </summary>
    public void MonitoringProcessFiltered(StatisticsSessionId id, MonitoringFilterReason monitoringFilterReason)
    {
      myMonitoringProcessFiltered.Log(id.ActivityId, monitoringFilterReason);
    }

    /// <summary>
    /// Marks the start of stream processing for the session.
    /// </summary>
    public void StreamingStarted(StatisticsSessionId id)
    {
      myStreamingStarted.Log(id.ActivityId);
    }

    /// <summary>
    /// cause goes unchanged into the int reason field, so the log records exactly the number the
    /// caller supplies.
    /// </summary>
    public void StreamingCancelled(StatisticsSessionId id, int cause)
    {
      myStreamingCancelled.Log(id.ActivityId, cause);
    }

    /// <summary>
    /// Stored under the event id StreamingHeaderReceived.
    /// </summary>
    public void StreamingSessionStartedReceived(StatisticsSessionId id)
    {
      myStreamingSessionStartedReceived.Log(id.ActivityId);
    }

    /// <summary>
    /// Rundown and runtime start are separate events, so the two phases of processing can be
    /// counted independently.
    /// </summary>
    public void StreamingRundownStarted(StatisticsSessionId id)
    {
      myStreamingRundownStarted.Log(id.ActivityId);
    }

    public void StreamingRuntimeStarted(StatisticsSessionId id)
    {
      myStreamingRuntimeStarted.Log(id.ActivityId);
    }

    /// <summary>
    /// Marks normal completion of streaming. Cancellation and failure use their own events.
    /// </summary>
    public void StreamingFinished(StatisticsSessionId id)
    {
      myStreamingFinished.Log(id.ActivityId);
    }

    /// <summary>
    /// The cast is needed because the reason field was registered as Int. The log therefore keeps
    /// the enum's numeric value, so renumbering CollectorSessionStopReason would change what logged
    /// values mean.
    /// </summary>
    public void StreamingStopReason(StatisticsSessionId id, DPA.Core.DataCollector.CollectorSessionStopReason reason)
    {
      myStreamingStopReason.Log(id.ActivityId, (int) reason);
    }

    /// <summary>
    /// Nothing here stops repeated calls for one session. Keeping to the once-per-session rule in
    /// the event description is up to the caller.
    /// </summary>
    public void AllocationReceived(StatisticsSessionId id)
    {
      myAllocationReceived.Log(id.ActivityId);
    }

    /// <summary>
    /// Each call logs one (activity id, issue type) entry. Several suspicions of the same type in
    /// one session produce several entries.
    /// </summary>
    public void SuspicionCreated(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionCreated.Log(id.ActivityId, issueType);
    }

    public void SuspicionPublished(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionPublished.Log(id.ActivityId, issueType);
    }

    /// <summary>
    /// Logged for suspicions that were already found among actual issues.
    /// </summary>
    public void SuspicionPrefiltered(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionPrefiltered.Log(id.ActivityId, issueType);
    }

    /// <summary>
    /// Logged for suspicions above the threshold. Whether they are displayed still depends on the
    /// user's filters.
    /// </summary>
    public void SuspicionOverThreshold(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionOverThreshold.Log(id.ActivityId, issueType);
    }

    /// <summary>
    /// The issue methods from here to IssuesNotSuppressed take no session id, because their events
    /// have only the issue-type field.
    /// </summary>
    public void IssueActual(IssueType issueType)
    {
      myIssueActual.Log(issueType);
    }

    public void IssueOverThreshold(IssueType issueType)
    {
      myIssueOverThreshold.Log(issueType);
    }

    public void IssueNotFiltered(IssueType issueType)
    {
      myIssueNotFiltered.Log(issueType);
    }

    /// <summary>
    /// Suppressed and not-suppressed are separate events, so one issue type can be counted under
    /// each state.
    /// </summary>
    public void IssuesSuppressed(IssueType issueType)
    {
      myIssuesSuppressed.Log(issueType);
    }

    public void IssuesNotSuppressed(IssueType issueType)
    {
      myIssuesNotSuppressed.Log(issueType);
    }

    /// <summary>
    /// This and the other parameterless methods log an entry with no field values.
    /// </summary>
    public void IssuesShownInStatusBar()
    {
      myIssuesShownInStatusBar.Log();
    }

    public void UiShownWithIssuesDetected()
    {
      myUiShownWithIssuesDetected.Log();
    }

    /// <summary>
    /// Logs the issue type of the issue whose call stack was opened.
    /// </summary>
    public void IssueCallStackOpenedAction(IssueType issueType)
    {
      myIssueCallStackOpenedAction.Log(issueType);
    }

    public void EtwStartedManually()
    {
      myEtwStartedManually.Log();
    }

    /// <summary>
    /// Logged with the activity id of the session whose streaming failed.
    /// </summary>
    public void StreamingFailed(StatisticsSessionId id)
    {
      myStreamingFailed.Log(id.ActivityId);
    }

    /// <summary>
    /// Unlike StreamingCancelled, this event has no cause field and records only the activity id.
    /// </summary>
    public void StreamingProcessingCancelled(StatisticsSessionId id)
    {
      myStreamingProcessingCancelled.Log(id.ActivityId);
    }

    /// <summary>
    /// Counts highlighters added to documents. No issue type or session is recorded.
    /// </summary>
    public void HighlighterAdded()
    {
      myHighlighterAdded.Log();
    }

    public void ShowRelatedIssuesAction()
    {
      myShowRelatedIssuesAction.Log();
    }

    /// <summary>
    /// The grid menu actions from here each log only the issue type of the selected issue.
    /// </summary>
    public void MarkAsFixedAction(IssueType issueType)
    {
      myMarkAsFixedAction.Log(issueType);
    }

    public void SuppressAction(IssueType issueType)
    {
      mySuppressAction.Log(issueType);
    }

    public void CopySummaryAction(IssueType issueType)
    {
      myCopySummaryAction.Log(issueType);
    }

    public void NavigateToMethodAction(IssueType issueType)
    {
      myNavigateToMethodAction.Log(issueType);
    }

    /// <summary>
    /// The threshold is logged as the exact long passed in, because the field is a plain Long and
    /// not a RoundedLong like the session statistics.
    /// </summary>
    public void SetThresholdFromToolWindow(IssueType issueType, long value)
    {
      mySetThresholdFromToolWindow.Log(issueType, value);
    }

    /// <summary>
    /// Same fields as SetThresholdFromToolWindow but a separate event id, so the tool window and
    /// the grid menu can be told apart.
    /// </summary>
    public void IgnoreByThresholdAction(IssueType issueType, long value)
    {
      myIgnoreByThresholdAction.Log(issueType, value);
    }

    /// <summary>
    /// Logs the issue type excluded through the filter action. No value is attached.
    /// </summary>
    public void IgnoreByFilterAction(IssueType issueType)
    {
      myIgnoreByFilterAction.Log(issueType);
    }

    public void NavigateFromStacktraceAction(IssueType issueType)
    {
      myNavigateFromStacktraceAction.Log(issueType);
    }

    /// <summary>
    /// Each grid selection logs one entry, so selecting the same issue again adds another entry.
    /// </summary>
    public void SelectIssueAction(IssueType issueType)
    {
      mySelectIssueAction.Log(issueType);
    }

    public void ShowIssueHelpAction(IssueType issueType)
    {
      myShowIssueHelpAction.Log(issueType);
    }

    /// <summary>
    /// Auto-disable and re-enable are separate events keyed by issue type, so the two can be
    /// counted against each other.
    /// </summary>
    public void AutoDisableInspection(IssueType issueType)
    {
      myAutoDisableInspection.Log(issueType);
    }
    
    public void EnableDisabledInspection(IssueType issueType)
    {
      myEnableDisabledInspection.Log(issueType);
    }

    /// <summary>
    /// The three notification methods log parameterless events registered near the top of the
    /// constructor.
    /// </summary>
    public void IssuesNotificationShown()
    {
      myIssuesNotificationShown.Log();
    }

    public void IssuesFromNotificationOpened()
    {
      myIssuesFromNotificationOpened.Log();
    }

    public void HelpFromNotificationOpened()
    {
      myHelpFromNotificationOpened.Log();
    }

    /// <summary>
    /// CounterUsagesCollector calls this override to get the group built in the constructor, which
    /// holds every event registered there.
    /// </summary>
    public override EventLogGroup GetGroup()
    {
      return myGroup;
    }
  }
}
