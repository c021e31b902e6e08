// Plays the IDE for the DPA plug-ins (037, 038): 038's entry point, created as the solution's component, builds the
// controller, DPA and monitoring scopes and the backend process (040) starts and connects (DpaIdeEntryPoint); then registers
// the presentation scope's indicator components as the scope configurators do, binds the solution's DpaModel, and plays
// the frontend's side of it (prints the status bar it is sent). An announced run's events go through the real backend into the
// solution's own DPA scopes (its status bar and tool window rows); for the grid's actions and settings the issues are fed in-process, into the
// processing scope's protocol model as the backend's issue setter does, where 037's ready-issues provider loads them. 037's issue tool windows show them (DpaIdeToolWindows),
// and a threshold the options page stores reaches the backend's model through 037's setter, monitoring settings through
// 038's exporters (DpaIdeSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core.Presentation;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using JetBrains.Application.UI.Components;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.ReSharper.Resources.Shell;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Processing;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.Rd.Reflection;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Core.DpaPresentationScope;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using DPA.Core.Settings;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DPA.Ide.Rider.Monitoring.Options;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.IDE.UI.Options;
using JetBrains.DPA.Protocol.Core;
using JetBrains.DPA.Ide.Rider.DpaSolutionScope;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.ReSharper.Feature.Services.Protocol;
using DPA.Core.Util.Tasks;
using DPA.Core.Assembler;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.DPA.Ide.Core.DpaProcessingScope;
using StackTrace = DPA.Core.Model.StackTrace;

namespace Host.Jobs
{
  public class DpaIdeJob : IHostJob
  {
    public string Name => "dpa-ide";

    public string Usage => "<folder>: the DPA plug-ins for the solution in the folder; the status indicator and the issue tool windows follow the issues a run finds, and the grid's actions change them";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }
      Console.WriteLine($"solution {Path.GetFullPath(args[0])}");
      var frontend = new List<StatusBarInfo>();
      using (var definition = new LifetimeDefinition())
      {
        var (ideSolution, dpaFrontend) = DpaIdeEntryPoint.Start(definition.Lifetime, args[0]);
        var started = AnnounceRun(definition.Lifetime, ideSolution, dpaFrontend);
        ShowRunIssues(definition.Lifetime, ideSolution, started);
        var model = RunIndicator(definition.Lifetime, frontend);
        var issues = (FedIssues) Builder.Build<ICodebaseFilterService>();
        var solution = DpaIdeToolWindows.Register(definition.Lifetime, Builder,
          new SolutionStatistics(System.Reflection.DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>()));
        issues.Follow(definition.Lifetime, solution.GetComponent<FilterSettings>().FilterState);
        var allocations = Builder.Build<AllocationIssuesToolWindow>();
        var sql = Builder.Build<SqlIssuesToolWindow>();
        issues.Run((1, IssueType.AllocationLoh), (2, IssueType.AllocationClosure), (3, IssueType.SqlCommandCount));
        DpaIdeToolWindows.Print("allocation tool window", allocations);
        DpaIdeToolWindows.Print("SQL tool window", sql);
        DpaIdeToolWindows.Execute(new(new CopySummaryAction()), solution, allocations, new IssueId(2));
        Console.WriteLine("clipboard:\n" + Shell.Instance.GetComponent<Clipboard>().Text);
        DpaIdeToolWindows.Execute(new(new ExcludeByMethodAction()), solution, allocations, new IssueId(2));
        DpaIdeToolWindows.Print("allocation tool window", allocations);
        DpaIdeToolWindows.Execute(new(new MarkAsFixedAction()), solution, sql, new IssueId(3));
        DpaIdeToolWindows.Print("SQL tool window", sql);
        var (_, backend) = DpaIdeSettings.Connect(definition.Lifetime, Builder);
        issues.FollowThresholds(definition.Lifetime, backend);
        Console.WriteLine($"backend LOH threshold: {backend.Thresholds.Value[IssueType.AllocationLoh]} bytes");
        // The memory allocations options page stores a lower LOH threshold in the solution's settings.
        Builder.Build<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide)
          .SetIndexedValue(DPA.Core.Settings.DpaSettings.ThresholdsExpr, IssueType.AllocationLoh, 1_572_864L);
        Console.WriteLine($"options page: LOH threshold 1.5 MB -> backend LOH threshold: {backend.Thresholds.Value[IssueType.AllocationLoh]} bytes");
        DpaIdeToolWindows.Print("allocation tool window", allocations);
        DpaIdeToolWindows.Show(definition.Lifetime, Builder, model);
        var monitoring = DpaIdeSettings.ConnectMonitoring(definition.Lifetime, Builder);
        var settings = Builder.Build<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide);
        Console.WriteLine($"backend SQL command duration threshold: {monitoring.SqlCommandDurationInspectionThreshold.Value.TotalSeconds} s");
        // The solution's monitoring settings get a higher SQL command duration threshold.
        settings.SetValue(MonitoringSettings.SqlCommandDurationInspectionThresholdExpr, 2.5);
        Console.WriteLine($"settings: SQL command duration threshold 2.5 s -> backend: {monitoring.SqlCommandDurationInspectionThreshold.Value.TotalSeconds} s");
        var protocol = Builder.Build<DpaProtocolSolution>();
        // The monitoring options page as the options dialog shows it; the user picks "only during debugging" and turns on
        // opening the tool window.
        var page = new MonitoringOptionsPage(definition.Lifetime, new OptionsPageContext { IsRider = true }, new OptionsSettingsSmartContext(settings),
          new JetBrains.IDE.UI.IconHost(), new HelpSystem());
        var controls = page.Controls.Select(control => control.Control).ToList();
        controls.OfType<BeSettingControl<MonitoringStartMode>>().Single().Value = MonitoringStartMode.StartWithoutDebugging;
        Console.WriteLine($"options page: start mode only during debugging -> backend: {monitoring.StartMode.Value}, model: {protocol.StartMode.Value}");
        controls.OfType<BeSettingControl<bool>>().First().Value = true;
        Console.WriteLine($"options page: open the tool window on issues -> model: {protocol.ToolwindowAutoOpen.Value}");
        protocol.ToolwindowAutoOpen.Value = false;
        Console.WriteLine($"frontend turns it off -> settings: {settings.GetValue(MonitoringSettings.ToolwindowAutoOpenExpr)}");
        // The counters page switches the runtime's counter provider on.
        var runtime = DPA.Monitoring.Counters.CountersProviders.SystemRuntimeProvider;
        settings.SetIndexedValue(MonitoringSettings.CounterProvidersGuidsExpr, runtime.ProviderName, runtime.ProviderGuid);
        settings.SetIndexedValue(MonitoringSettings.CountersExpr, runtime.ProviderName, true);
        Console.WriteLine($"counters: {runtime.ProviderName} on -> backend counter providers: {string.Join(", ", monitoring.EventCountersProviders.Value!.Select(provider => provider.ProviderName))}");
        var usages = new MonitoringSettingsUsagesCollector(new JetBrains.UsageStatistics.FUS.EventLog.Fus.FeatureUsageLogger(), Builder.Build<ISettingsStore>(),
          Builder.Build<JetBrains.ProjectModel.ISolution>());
        Console.WriteLine($"usage statistics: {string.Join(", ", usages.GetMetricsAsync(definition.Lifetime).Result)}");
        issues.Fix(1, 2, 3);
      }
      return 0;
    }

    public Builder Builder { get; private set; }

    /// <summary>The frontend announces a run of a .NET program (this host) once the solution's DPA scopes are ready.</summary>
    public static ProcessResult AnnounceRun(Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution, DpaRiderModel frontend)
    {
      // The solution's own DPA scopes show their state in the IDE's status bar; a run is announced once they are ready.
      var ideModel = solution.GetProtocolSolution().GetDpaModel();
      ideModel.StatusBarInfo.Advise(lifetime, info => Console.WriteLine($"IDE status bar: {info.State}, \"{info.Tooltip}\", issues {info.IssuesCount}"));
      DpaBackendJob.WaitUntil(() => ideModel.StatusBarInfo.Maybe.HasValue && ideModel.StatusBarInfo.Value.State != StatusBarState.Default, TimeSpan.FromSeconds(30));
      // The frontend announces a run of a .NET program (this host) before it starts it: the backend answers with the collector's parameters.
      // The backend opens the configuration's processing scope a moment after it reports ready: a run announced before that gets no
      // runtime metadata to collect and is not analysed, so the run is announced again until it does.
      var started = DpaBackendJob.ProcessStarting(lifetime, frontend, typeof(DpaIdeJob).Assembly.Location);
      for (var tries = 0; ((long) started.CollectorSessionArgs.Flags & (long) DPA.Core.DataCollector.CollectFlags.RuntimeMetadata) == 0 && tries < 60; tries++)
      {
        System.Threading.Thread.Sleep(1000);
        started = DpaBackendJob.ProcessStarting(lifetime, frontend, typeof(DpaIdeJob).Assembly.Location);
      }
      Console.WriteLine($"run announced: {started.Result}, session {started.MediatorSessionId}, collector flags 0x{started.CollectorSessionArgs.Flags:x}, " +
                        $"counters {started.CollectorSessionArgs.EventCountersProviders}, streaming file handle {started.StreamingFileHandle}");
      return started;
    }

    /// <summary>
    /// The announced run's runtime writes the events of 035's example into the streaming file it was handed (as the
    /// dpa-backend job does); the real backend finds their issues, and the solution's own DPA scopes show them: the
    /// frontend opens the tool window and reads the allocation and SQL tabs' rows.
    /// </summary>
    public static (List<string> Memory, List<string> Sql) ShowRunIssues(Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution, ProcessResult started)
    {
      var model = solution.GetProtocolSolution().GetDpaModel();
      model.IsToolWindowVisible.Value = true;
      DpaBackendJob.FeedStreamingFile(lifetime, started);
      List<string> Memory() => DpaIdeToolWindows.TabRows(model.MemoryTab.Value);
      List<string> Sql() => DpaIdeToolWindows.TabRows(model.SqlTab.Value);
      DpaBackendJob.WaitUntil(() => Memory().Count + Sql().Count > 0, TimeSpan.FromSeconds(30));
      foreach (var (tab, rows) in new[] { ("allocations", Memory()), ("SQL", Sql()) })
      {
        Console.WriteLine($"IDE tool window, {tab} tab: {rows.Count} rows from the backend");
        rows.ForEach(row => Console.WriteLine("  " + row));
      }
      return (Memory(), Sql());
    }

    // The backend's string storage: one id per string.
    private sealed class BackendStrings : DPA.Core.Storage.IStringStorage
    {
      private readonly Dictionary<string, StringId> myIds = new();

      public DPA.Core.Storage.Impl.Util.PersistedItem<StringId, string> PersistString(string value) =>
        new(myIds.TryGetValue(value, out var id) ? id : myIds[value] = new StringId(myIds.Count + 1), value);

      public string LoadString(StringId id) => myIds.First(pair => pair.Value == id).Key;

      public void LogStatistics() { }
    }

    // The solution and presentation scopes' registrations for the indicator, as 037's and 038's scope configurators
    // make them; the frontend prints each status bar it is sent.
    public DpaModel RunIndicator(Lifetime lifetime, List<StatusBarInfo> frontend)
    {
      var model = new Solution().GetDpaModel();
      model.StatusBarInfo.Advise(lifetime, info =>
      {
        frontend.Add(info);
        Console.WriteLine($"status bar: {info.State}, \"{info.Tooltip}\", issues {info.IssuesCount} " +
                          $"(allocations {info.AllocationIssuesCount}, SQL {info.SqlIssuesCount}, ASP.NET {info.AspIssuesCount}), icon {info.Icons[0].Id}");
      });
      var builder = Builder = new Builder("PresentationScope", new[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      // Both ends of the processing scope's protocol model: 041's persistence writes the issues the backend has ready, 041's
      // loaders read them into 037's provider.
      var reflection = new ReflectionSerializersFacade();
      var (protocolSolution, protocolScope) = (reflection.Activator.Activate<DpaProtocolSolution>(), reflection.Activator.Activate<DpaProtocolProcessingScope>());
      var scheduler = new PrioritySchedulers(new TaskSchedulerManager(), lifetime).High;
      var metadata = new InternedLoader(protocolSolution, protocolScope, lifetime);
      var ready = new FrontendReadyIssuesProvider(protocolScope, metadata, scheduler, new IssueTypeServiceLocator<IIssueLoader>(new Dictionary<IssueType, IIssueLoader>
      {
        [IssueType.AllocationClosure] = new ClosureAllocationIssueLoader(metadata, protocolScope, lifetime),
        [IssueType.AllocationLoh] = new LohAllocationIssueLoader(metadata, protocolScope, lifetime),
        [IssueType.AllocationTopSoh] = new TopSohAllocationIssueLoader(metadata, protocolScope, lifetime),
        [IssueType.SqlCommandCount] = new SqlCommandCountIssueLoader(metadata, protocolScope, lifetime),
      }), lifetime);
      var persistence = new ProtocolPersistence(protocolSolution, protocolScope, new BackendStrings(), scheduler, lifetime);
      var issues = new FedIssues(lifetime, ready, protocolScope, new Dictionary<IssueType, IIssueProtocolPersistence>
      {
        [IssueType.AllocationClosure] = new ClosureAllocationIssueProtocolPersistence(protocolScope, persistence),
        [IssueType.AllocationLoh] = new LohAllocationIssueProtocolPersistence(protocolScope, persistence),
        [IssueType.AllocationTopSoh] = new TopSohAllocationIssueProtocolPersistence(protocolScope, persistence),
        [IssueType.SqlCommandCount] = new SqlCommandCountIssueProtocolPersistence(protocolScope, persistence),
      });
      // The provider binds its loaders and the backend's state on its scheduler.
      using (var bound = new System.Threading.ManualResetEventSlim())
      {
        ready.State.Subscribe(lifetime, state => { if (state != ProcessingState.NotStarted) bound.Set(); });
        bound.Wait(TimeSpan.FromSeconds(10));
      }
      builder.Treat<Lifetime>().AsInstance(lifetime);
      builder.Treat<DpaModel>().AsInstance(model);
      builder.Treat<IShellLocks>().AsInstance(new JetBrains.Application.Threading.Threading());
      builder.Treat<ISettingsStore>().AsInstance(new InMemorySettingsStore());
      builder.Treat<IconHostBase>().AsInstance(new IconHostBase());
      builder.Treat<ICodebaseFilterService>().AsInstance(issues);
      builder.Treat<IReadyIssuesProvider>().AsInstance(ready);
      builder.Treat<IPresentationCollectorHost>().AsInstance(issues);
      builder.Treat<ScopeProcessingState>().AsIs().AsSingleton(lifetime);
      builder.Treat<IStatusBarInfoPresenter>().AsCreated<RiderStatusBarInfoPresenter>().AsSingleton(lifetime);
      builder.Treat<DpaHost>().AsIs().AsSingleton(lifetime);
      builder.Treat<IssuesThrottlingCounts>().AsIs().AsSingleton(lifetime);
      builder.Treat<IndicatorIssuesCount>().AsIs().AsSingleton(lifetime);
      builder.Treat<IndicatorUpdater>().AsIs().AsSingleton(lifetime);
      builder.Treat<PresentingProcessingStateProvider>().AsIs().AsSingleton(lifetime);
      builder.Build<DpaHost>();
      builder.Build<IndicatorUpdater>();
      return model;
    }

    // The issues a run finds, as the backend's processing scope has them ready and its issue setter writes them into the
    // protocol model; the frontend's filter service (its code model is a stand-in) hands on all that 037's provider loaded.
    public sealed class FedIssues : ICodebaseFilterService, IPresentationCollectorHost
    {
      private readonly DictionaryEvents<IssueId, Issue> myIssues = new("issues");
      private readonly IAsyncDataController<ProcessingState> myState = new AsyncDataController<ProcessingState>(ProcessingState.Ready);
      private readonly IReadyIssuesProvider myReady;
      private readonly DpaProtocolProcessingScope myProtocol;

      public FedIssues(Lifetime lifetime, IReadyIssuesProvider ready, DpaProtocolProcessingScope protocol, Dictionary<IssueType, IIssueProtocolPersistence> persistence)
      {
        (myReady, myProtocol) = (ready, protocol);
        myIssues.AddRemove.Advise(lifetime, args =>
        {
          if (args.IsAdding) persistence[args.Value.Value.Type].AddIssue(args.Value.Value);
          else persistence[args.Value.Value.Type].RemoveIssue(args.Value.Key);
        });
        protocol.SetReadyOutdateIssuesFunctor(lifetime, id => myIssues.Remove(id));
        protocol.ProcessingState.Value = ProcessingState.Ready;
      }

      public IDictionaryEvents<IssueId, Issue> ActiveIssues => myReady.ActualIssues;
      public IAsyncDataProvider<ProcessingState> State => myState;
      public IReadonlyProperty<bool> HostIsRunning { get; } = new ViewableProperty<bool>(true);

      private FilterState myFilter = new(new List<IssueFilter>(), new List<IssueFilter>());

      // As the filter service does: an issue outside the solution's filters is no longer active.
      public void Follow(Lifetime lifetime, IReadonlyProperty<FilterState> filter) => filter.Advise(lifetime, state =>
      {
        myFilter = state;
        foreach (var issue in myIssues.Values.Where(issue => !IssuesFilterLogic.PassFilter(state, issue)).ToList())
          myIssues.Remove(issue.IssueId);
      });

      // As the backend's issues over threshold: a type's threshold raised above an issue's metric drops the issue.
      public void FollowThresholds(Lifetime lifetime, IThresholdSettings thresholds)
      {
        IReadOnlyDictionary<IssueType, long> last = null;
        thresholds.Thresholds.Advise(lifetime, current =>
        {
          foreach (var issue in myIssues.Values.Where(issue => last != null && current.TryGetValue(issue.Type, out var threshold) &&
                     (!last.TryGetValue(issue.Type, out var before) || before != threshold) && issue.LastOccurrence.Metric < threshold).ToList())
            myIssues.Remove(issue.IssueId);
          last = current;
        });
      }

      public void Run(params (long Id, IssueType Type)[] found)
      {
        Console.WriteLine("run started");
        myState.Value = myProtocol.ProcessingState.Value = ProcessingState.Processing;
        foreach (var (id, type) in found)
          if (NewIssue(id, type) is var issue && IssuesFilterLogic.PassFilter(myFilter, issue))
            myIssues.Add(new IssueId(id), issue);
        myState.Value = myProtocol.ProcessingState.Value = ProcessingState.Ready;
        Console.WriteLine($"run finished with {found.Length} issues, {myReady.ActualIssues.Count} loaded by the frontend");
      }

      public void Fix(params long[] ids)
      {
        foreach (var id in ids) myIssues.Remove(new IssueId(id));
        Console.WriteLine($"{ids.Length} issues fixed");
      }

      private static Issue NewIssue(long id, IssueType issueType)
      {
        var session = new SessionInfo(new SessionId(1), "App", "/app/App.dll", DateTime.UtcNow);
        var (type, method) = id switch { 1 => ("Shop.OrderService", "Report"), 2 => ("Shop.OrderService", "Total"), _ => ("Shop.OrderRepository", "Load") };
        // Ids as the backend's storage gives them.
        var stack = new StackTrace(new StackTraceId(id), new[] { new StackFrame(new StackFrameId(id), new Method(new MethodId(id), new Module(new ModuleId(1), "Shop.dll"),
          new MethodNameParts(new MethodNamePartsId(id), type, method, ""), null), new SequencePoint(new SequencePointId(id), new[] { new DocumentPosition(10, 5, 10, 40) },
          new Document(new DocumentId(id), "/shop/" + type + ".cs", Guid.Empty, null)), 0) });
        if (issueType == IssueType.SqlCommandCount)
        {
          var count = new Occurrence<TotalCountOccurrencePayload>(new OccurrenceId(id), new TotalCountOccurrencePayload(40), session);
          return new Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(new IssueId(id), issueType, new SqlCommandTextIssuePayload("SELECT * FROM Orders"), count, count, count, stack);
        }
        var amount = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(id), new AllocationOccurrencePayload(id * 1_048_576), session);
        return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(id), issueType, new AllocationIssuePayload("System.Byte[]"), amount, amount, amount, stack);
      }

      public void Reanalyze() { }
      public void RunEtwHost() { }
      public void ScheduleStatusUpdates() { }
    }
  }
}
