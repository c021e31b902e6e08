// Plays the IDE's and the collector's side of the dynamic program analysis: builds the solution scope over its DPA
// folder (ids handed out persist across runs) and the processing scope of a build configuration, feeds a session's
// runtime events to its inspections, prints the suspicions they find with their stacks and the issues they match
// in the folder (a second run finds the same issues again), then the ready issues over the thresholds, with a
// threshold lowered, a method filtered out and an issue suppressed by an attribute on its method.
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Assembler;
using JetBrains.Common.Util.DataPipes;
using System.IO;
using System.Linq;
using System.Reflection;
using DPA.Core.ShellComponents;
using System.Threading;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Collections.Viewable;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.DataCollector;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Processing.Impl.SuspicionMatcherService.Matchers;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Dal.Issues;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Session.Metadata;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using DPA.Core.ControllerScope;
using DPA.Core.DataSessionScope;

namespace Host.Jobs
{
  public class DpaJob : IHostJob
  {
    public string Name => "dpa";

    public string Usage => "<folder>: DPA storage in the folder (ids go on from the last run); a session's suspicions with their stacks, stored as issues; the ready issues over the thresholds, a threshold lowered, a method filtered out, an issue suppressed for its method left out";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using (var definition = new LifetimeDefinition())
      {
        var lifetime = definition.Lifetime;
        // The shell's part: the schedulers the DPA scopes run their work on.
        var shell = new Builder("Shell", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
        shell.Treat<Lifetime>().AsInstance(lifetime);
        shell.Treat<ITaskSchedulerManager>().AsCreated<TaskSchedulerManager>().AsSingleton(lifetime);
        shell.Treat<PrioritySchedulers>().AsIs().AsSingleton(lifetime);
        shell.Treat<ILogger>().AsInstance(JetBrains.Util.Logging.Logger.GetLogger("DPA"));
        // The IDE's usage statistics logger, with DPA's counter collector over it.
        var usages = new JetBrains.UsageStatistics.FUS.EventLog.Fus.FeatureUsageLogger();
        shell.Treat<ISolutionStatistics>().AsInstance(new SolutionStatistics(new DpaUsagesCollector(usages)));
        var settings = new HostDpaSettings();
        var solution = new SolutionScope(lifetime, new MainThreadLifetime(lifetime),
          new HostDpaScopeConfigurator(Path.GetFullPath(args[0]), settings), shell);

        var ids = solution.Builder.Build<IIdGenerator>();
        Console.WriteLine($"session {ids.NextSessionId()}, issue {ids.NextIssueId()}, occurrence {ids.NextSuspicionId()}");

        var configuration = new BuildConfigurationInfo(new BuildConfigurationId("Debug|Any CPU"), "Debug");
        var processingScope = solution.GetOrCreateProcessingScopeImpl(configuration).Result;
        var processing = processingScope.Builder;
        var matchers = processing.Build<ISuspicionMatcherService>();
        matchers.OnNewIssue.Advise(lifetime, issue => PrintIssue("new issue", issue));
        matchers.OnExistingIssue.Advise(lifetime, issue => PrintIssue("stored issue found again", issue));

        // As the backend starts its processing scope: the stored issues load, the storage is cleaned, then the scope is ready.
        var ready = processing.Build<IReadyIssuesProvider>();
        processingScope.InitBackend();
        PrintReadyIssues("ready issues stored by earlier runs", ready, 0);

        FeedSession(lifetime, shell, processing.Build<IActiveSessionsEvents>(), processing.Build<IInspectingRelevanceThreshold>());
        PrintReadyIssues($"ready issues over the thresholds (closure {settings.Thresholds.Value[IssueType.AllocationClosure]} bytes)", ready, 3);

        settings.SetThreshold(IssueType.AllocationClosure, 100 * 1024);
        PrintReadyIssues("closure threshold lowered to 100 KB", ready, 4);

        settings.Filter.Value = new FilterState(new List<IssueFilter>(), new List<IssueFilter> { new IssueFilter("*", "*", "*", "ReadReport") });
        PrintReadyIssues("methods named ReadReport filtered out", ready, 3);

        // The IDE's code model finds the suppress-message attribute on LoadOrders: its SQL command duration issue
        // for the UPDATE command stays out of the ready issues, the SELECT command's count issue stays in.
        var suppressor = processing.Build<IIssueSuppressor>();
        var active = ready.ActualIssues.Values.Where(issue => !SuppressedForItsMethod(issue, suppressor)).ToList();
        Console.WriteLine($"ready issues with those suppressed for their methods left out: {active.Count}");
        foreach (var issue in active.OrderBy(issue => issue.Type.ToString()))
          Console.WriteLine($"  {issue.IssueId} {issue.Type} in {issue.StackTrace.StackFrames[0].Method.NameParts}");
        Console.WriteLine($"usage statistics logged: {string.Join(", ", usages.Logged)}");
      }
      Console.WriteLine($"stored in {Path.GetFullPath(args[0])}");
      return 0;
    }

    // Plays the IDE's code model: an issue is suppressed when a method of its stack in the solution's code (here the
    // host's own sample program) carries a suppress-message attribute of the DPA category that suppresses it.
    private static bool SuppressedForItsMethod(Issue issue, IIssueSuppressor suppressor) =>
      issue.StackTrace.StackFrames.Where(frame => frame.IsUserCode)
        .Select(frame => typeof(DpaJob).Assembly.GetType(frame.UserMethod.NameParts.NamespaceAndType)?.GetMethod(frame.UserMethod.NameParts.Name))
        .SelectMany(method => method?.GetCustomAttributes<SuppressMessageAttribute>() ?? Enumerable.Empty<SuppressMessageAttribute>())
        .Any(attribute => attribute.Category == "ReSharper.DPA" && attribute.CheckId.StartsWith("DPA") &&
                          suppressor.SuppressedByAttributeFilter(issue, attribute.CheckId, attribute.MessageId));

    // The ready issues once the provider is ready and holds the expected count (their filters run on the schedulers).
    private static void PrintReadyIssues(string what, IReadyIssuesProvider ready, int expected)
    {
      var state = ProcessingState.Processing;
      ready.State.Subscribe(Lifetime.Eternal, value => state = value);
      for (var i = 0; i < 250 && (state != ProcessingState.Ready || ready.ActualIssues.Count != expected); i++)
        Thread.Sleep(20);
      Console.WriteLine($"{what}: {ready.ActualIssues.Count} ({state})");
      foreach (var issue in ready.ActualIssues.Values.OrderBy(issue => issue.Type.ToString()))
        Console.WriteLine($"  {issue.IssueId} {issue.Type} in {issue.StackTrace.StackFrames[0].Method.NameParts}, last {issue.LastOccurrence.Metric}");
    }

    // A data session scope: the collector (played by DpaCollector) writes the session's streaming storage, the
    // session's data provider decodes its events once started and they reach the inspections, which resolve their
    // stacks through the call tree when streaming finishes.
    private static void FeedSession(Lifetime lifetime, Builder shell, IActiveSessionsEvents activeSessions, IInspectingRelevanceThreshold thresholds)
    {
      var parent = new Builder("Session", new object[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create }, shell);
      parent.Treat<SessionId>().AsInstance(new SessionId(1));
      parent.Treat<ISessionSignals>().AsInstance(new SessionSignals());
      parent.Treat<SequentialScheduler>().AsInstance(new SequentialScheduler("DpaSession"));
      var scope = new DPA.Core.DataSessionScope.DataSessionScope(lifetime, new MediatorSessionId(1), new NullSessionStatistics(), parent);
      var builder = ((IDataSession) scope).Builder;

      var storage = scope.StreamingStorage.OpenReadWrite(lifetime);
      DpaCollector.WriteSections(lifetime, storage);
      DpaCollector.WriteEvents(lifetime, storage);

      var methods = builder.Build<ISessionMethods>();
      var modules = builder.Build<ISessionModules>();
      var callTree = builder.Build<ICallTree>();
      var events = builder.Build<IDataEventsProvider>();
      var sessionId = builder.Build<SessionId>();
      // One inspection per issue type, joined by the session's inspector.
      var inspector = new Inspector(lifetime, sessionId, DataProviders.CreateAsyncGroup(), new IssueTypeServiceLocator<IInspection>(
        new Dictionary<IssueType, IInspection>
        {
          [IssueType.AllocationClosure] = new ClosureInspection(lifetime, events, sessionId, callTree),
          [IssueType.AllocationLoh] = new LohInspection(lifetime, events, sessionId, callTree),
          [IssueType.AllocationTopSoh] = new TopSohInspection(lifetime, events, sessionId, callTree),
          [IssueType.SqlCommandCount] = new SqlCommandCountInspection(lifetime, events, sessionId, callTree),
          [IssueType.SqlCommandDuration] = new SqlCommandDurationInspection(lifetime, events, sessionId, builder.Build<IExecutingCommandCache>(), callTree, thresholds)
        }));
      var session = new InspectedSession(sessionId, modules, new SessionMetadata(modules, methods), inspector.OnSuspicion);
      inspector.OnSuspicion.Advise(lifetime, suspicion => PrintSuspicion(suspicion, methods, modules));
      // As the processing scope keeps its sessions: active until their inspections are done.
      activeSessions.Sessions.Add(session);
      using var inspected = new ManualResetEventSlim();
      inspector.ProcessingState.Advise(lifetime, state =>
      {
        Console.WriteLine($"inspections: {state}");
        if (state != ProcessingState.Ready) return;
        session.Finish();
        activeSessions.Sessions.Remove(session);
        inspected.Set();
      });

      // The session's data provider reads what the collector wrote until its stop event.
      scope.StartSession();
      if (!inspected.Wait(TimeSpan.FromSeconds(30)))
        Console.WriteLine("the session's events were not all inspected in time");
    }

    private static void PrintSuspicion(Suspicion suspicion, ISessionMethods methods, ISessionModules modules)
    {
      var payload = suspicion switch
      {
        Suspicion<AllocationIssuePayload, AllocationOccurrencePayload> allocation => allocation.IssuePayload.AllocatedTypeName,
        Suspicion<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> command => $"`{command.IssuePayload.CommandText}`",
        Suspicion<SqlCommandTextIssuePayload, DurationOccurrencePayload> duration => $"`{duration.IssuePayload.CommandText}`, up to {duration.OccurrencePayload.MaxDuration.TotalMilliseconds} ms",
        _ => ""
      };
      Console.WriteLine($"suspicion {suspicion.IssueType}: {payload}, metric {suspicion.Metric}");
      foreach (var frame in suspicion.RuntimeStackTrace.StackFrames)
      {
        var method = methods.GetMetadataMethod(frame.ManagedMethodIndex);
        var where = frame.SequencePoint is { } point
          ? $"{Path.GetFileName(modules.GetMetadataModule(method.MetadataModuleIndex).ModulePdb.GetDebugDocument(point.DocumentIndex).URL)}:{point.DocumentPositions[0].StartLine}"
          : "library code";
        Console.WriteLine($"    at {method.MethodNameParts} ({where})");
      }
    }

    private static void PrintIssue(string what, SessionIssue issue)
    {
      var frame = issue.StackTrace.StackFrames[0];
      Console.WriteLine($"  {what}: {issue.IssueId} {issue.Type} in {frame.Method.NameParts}, stack {issue.StackTrace.Id}, " +
                        $"last {issue.LastOccurrence.Metric}, max {issue.MaxOccurrence.Metric}");
    }

    // The session as its session scope (not built yet) hands it to the matchers.
    private class InspectedSession : ISession
    {
      public InspectedSession(SessionId id, ISessionModules modules, ISessionMetadata metadata, JetBrains.Collections.Viewable.ISignal<Suspicion> onSuspicion)
      {
        Id = id;
        Modules = modules;
        Metadata = metadata;
        OnSuspicion = onSuspicion;
      }

      public ISessionModules Modules { get; }
      public JetBrains.Collections.Viewable.ISignal<Suspicion> OnSuspicion { get; }
      public ISessionMetadata Metadata { get; }
      public event Action EvSessionFinished;
      public void Finish() => EvSessionFinished?.Invoke();
      public SessionId Id { get; }
      public SessionInfo Info { get; } = new SessionInfo(Environment.ProcessPath, DateTime.UtcNow);
    }

    // Plays the backend's scope configurator: the DPA folder and the settings the IDE holds; the processing scope gets
    // the components the backend and the IDE frontend register.
    private class HostDpaScopeConfigurator : IDpaScopeConfigurator
    {
      private readonly string myFolder;
      private readonly HostDpaSettings mySettings;

      public HostDpaScopeConfigurator(string folder, HostDpaSettings settings)
      {
        myFolder = folder;
        mySettings = settings;
      }

      public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
      {
        scope.Builder.TreatOverride<IScopeRunner>().AsCreated<OnPlaceScopeRunner>().AsSingleton(lifetime);
        scope.Builder.Treat<IStorageLocation>().AsInstance(new FolderStorageLocation(myFolder));
        scope.Builder.Treat<IThresholdSettings>().AsInstance(mySettings);
        scope.Builder.Treat<IOutdateSettings>().AsInstance(mySettings);
        scope.Builder.Treat<IEnableInspectionsSettings>().AsInstance(mySettings);
        scope.Builder.Treat<IFilterSettings>().AsInstance(mySettings);
      }

      public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
      {
        scope.RegisterBackendProcessingScopeComponents(lifetime);
        scope.RegisterFrontendProcessingScopeComponents(lifetime);
      }

      public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime) => throw new NotSupportedException();
    }

    // The IDE's usage statistics, which this host does not collect.
    public class UsagesNotCollected : DispatchProxy
    {
      protected override object Invoke(MethodInfo method, object[] args) =>
        method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    // The DPA settings as the IDE's settings pages hold them.
    private class HostDpaSettings : IThresholdSettings, IOutdateSettings, IEnableInspectionsSettings, IFilterSettings
    {
      private readonly ViewableProperty<IReadOnlyDictionary<IssueType, long>> myThresholds = new(new Dictionary<IssueType, long>
      {
        [IssueType.AllocationClosure] = 1024 * 1024, [IssueType.AllocationLoh] = 1024 * 1024,
        [IssueType.AllocationTopSoh] = 1024 * 1024, [IssueType.SqlCommandCount] = 3,
        [IssueType.SqlCommandDuration] = TimeSpan.FromMilliseconds(500).Ticks
      });

      public readonly ViewableProperty<FilterState> Filter = new(new FilterState(new List<IssueFilter>(), new List<IssueFilter>()));

      public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds => myThresholds;
      public void SetThreshold(IssueType type, long modelValue) =>
        myThresholds.Value = new Dictionary<IssueType, long>(myThresholds.Value) { [type] = modelValue };

      public IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; } = new ViewableProperty<TimeSpan?>(null);
      public bool TryGetOutdateTimeout(IssueType issueType, out TimeSpan timeout)
      {
        timeout = default;
        return false;
      }

      public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections => EnabledInspections;
      public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; } =
        new ViewableProperty<IReadOnlyDictionary<IssueType, bool>>(Enum.GetValues<IssueType>().ToDictionary(type => type, _ => true));
      public IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; } = new ViewableProperty<bool>(true);
      public void SetEnable(IssueType type, bool value) => throw new NotSupportedException();

      IReadonlyProperty<FilterState> IFilterSettings.FilterState => Filter;
    }

    private class FolderStorageLocation : IStorageLocation
    {
      public FolderStorageLocation(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }
  }
}
