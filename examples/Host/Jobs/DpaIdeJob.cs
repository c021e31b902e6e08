// Plays the IDE for the DPA plug-ins (037, 038): 038's entry point, created as the solution's component, builds the
// controller, DPA and monitoring scopes and the backend process (040) starts and connects (DpaIdeEntryPoint). A run the
// frontend announces gets its collector parameters; its events go through the real backend into the solution's own DPA
// scopes: the status bar and the tool window's rows. The grid's actions on those rows (copy, exclude by method, mark as
// fixed) and a threshold stored in the solution's settings go back through 037's setters and providers to the backend,
// and the rows and status bar follow what it answers (DpaIdeToolWindows). The monitoring settings go from the entry point's
// monitoring scope to the backend, which answers with them (ShowMonitoringSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Settings;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DPA.Ide.Rider.Monitoring.Options;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.IDE.UI.Options;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.Caches;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace Host.Jobs
{
  public class DpaIdeJob : IHostJob
  {
    public string Name => "dpa-ide";

    public string Usage => "<folder>: the DPA plug-ins for the solution in the folder (its settings and caches are the folder's); the status indicator and the issue tool windows follow the issues a run finds, and the grid's actions and the thresholds change them";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }
      Console.WriteLine($"solution {Path.GetFullPath(args[0])}");
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var settingsFile = Path.Combine(Path.GetFullPath(args[0]), DpaIdeEntryPoint.SettingsFile);
      var earlier = File.Exists(settingsFile);
      var (solution, frontend) = DpaIdeEntryPoint.Start(lifetime, args[0]);
      Console.WriteLine($"solution's settings: {settingsFile}{(earlier ? " (kept from an earlier run)" : "")}, caches: {solution.GetComponent<ISolutionCaches>().PersistentCacheFolder}");
      ShowRunIssues(lifetime, solution, AnnounceRun(lifetime, solution, frontend));
      var model = solution.GetProtocolSolution().GetDpaModel();
      if (earlier)
      {
        // The folder's solution was set up by an earlier run: the filters and thresholds it keeps are in force.
        DpaIdeToolWindows.PrintLists("filtering", FilteringPage(lifetime, solution, null));
        DpaIdeToolWindows.PrintThresholds(model);
        Console.WriteLine("(a new folder runs the whole job)");
        return 0;
      }
      // The options pages store lower thresholds in the solution's settings: the backend's issues under the defaults come in.
      ChangeRows("LOH threshold lowered to 1.5 MB in the solution's settings", model, () => SetThreshold(lifetime, solution, IssueType.AllocationLoh, 1_572_864));
      ChangeRows("closure threshold lowered to 100 KB", model, () => SetThreshold(lifetime, solution, IssueType.AllocationClosure, 100 * 1024));
      var loh = DpaIdeToolWindows.IssueOf(model.MemoryTab.Value, IssueType.AllocationLoh);
      DpaIdeToolWindows.Execute(new(new CopySummaryAction()), solution, model.MemoryTab.Value, loh);
      Console.WriteLine("clipboard:\n" + solution.GetComponent<Clipboard>().Text);
      ChangeRows("exclude by method", model, () => DpaIdeToolWindows.Execute(new(new ExcludeByMethodAction()), solution, model.MemoryTab.Value, loh));
      var sql = DpaIdeToolWindows.IssueOf(model.SqlTab.Value, IssueType.SqlCommandDuration);
      ChangeRows("mark as fixed", model, () => DpaIdeToolWindows.Execute(new(new MarkAsFixedAction()), solution, model.SqlTab.Value, sql));
      // The filtering options page over the solution's settings lists the filter the action added; a method excluded
      // through its edit dialog reaches the backend as well.
      var filtering = FilteringPage(lifetime, solution, "BuildFilter");
      DpaIdeToolWindows.PrintLists("filtering", filtering);
      ChangeRows("exclude filter added on the filtering options page", model, () => ExcludeList(filtering).AddOrEdit(null));
      DpaIdeToolWindows.PrintThresholds(model);
      ShowMonitoringSettings(lifetime, solution, frontend);
      var usages = new MonitoringSettingsUsagesCollector(new JetBrains.UsageStatistics.FUS.EventLog.Fus.FeatureUsageLogger(), solution.GetComponent<ISettingsStore>(), solution);
      Console.WriteLine($"usage statistics: {string.Join(", ", usages.GetMetricsAsync(lifetime).Result)}");
      return 0;
    }

    /// <summary>
    /// The monitoring settings, stored in the solution's settings, go through the entry point's monitoring scope to the
    /// backend process (040); what it received shows in what it answers the frontend: the auto-open flag in the frontend's
    /// monitoring model (and the frontend's change back in the settings), the counter providers in a run's collector
    /// parameters, the start mode "only during debugging" in a run without the debugger that it no longer monitors.
    /// </summary>
    public static (bool AutoOpen, bool SettingAfterFrontendChange, string Counters, bool MonitoredWithoutDebugger) ShowMonitoringSettings(
      Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution, DpaRiderModel frontend)
    {
      var settings = SolutionSettings(lifetime, solution);
      var monitoring = frontend.Monitoring.Value;
      settings.SetValue(MonitoringSettings.SqlCommandDurationInspectionThresholdExpr, 2.5);
      Console.WriteLine("settings: SQL command duration threshold 2.5 s (the backend's monitoring sessions read it; none of its answers shows it)");
      // The monitoring options page as the options dialog shows it over the solution's settings.
      var page = new MonitoringOptionsPage(lifetime, new OptionsPageContext { IsRider = true }, new OptionsSettingsSmartContext(settings),
        new JetBrains.IDE.UI.IconHost(), new HelpSystem());
      var controls = page.Controls.Select(control => control.Control).ToList();
      controls.OfType<BeSettingControl<bool>>().First().Value = true;
      DpaBackendJob.WaitUntil(() => monitoring.ToolwindowAutoOpen.Value, TimeSpan.FromSeconds(10));
      var autoOpen = monitoring.ToolwindowAutoOpen.Value;
      Console.WriteLine($"options page: open the tool window on issues -> backend's monitoring model at the frontend: {autoOpen}");
      monitoring.ToolwindowAutoOpen.Value = false;
      DpaBackendJob.WaitUntil(() => !settings.GetValue(MonitoringSettings.ToolwindowAutoOpenExpr), TimeSpan.FromSeconds(10));
      var setting = settings.GetValue(MonitoringSettings.ToolwindowAutoOpenExpr);
      Console.WriteLine($"frontend turns it off -> backend -> solution's settings: {setting}");
      // The counters options page adds the runtime's counter provider through its edit dialog, switched on; the backend's
      // collector parameters of a run list it.
      var runtime = DPA.Monitoring.Counters.CountersProviders.SystemRuntimeProvider;
      var countersPage = new MonitoringCountersOptionsPage(lifetime, new OptionsPageContext { IsRider = true }, new OptionsSettingsSmartContext(settings),
        new DpaIdeToolWindows.FrontendDialogs { Texts = [runtime.ProviderName, runtime.ProviderGuid.ToString("B")] }, new JetBrains.IDE.UI.IconHost(), null, new HelpSystem());
      countersPage.Controls.SelectMany(control => DpaIdeToolWindows.Find<BeStringList>(control.Control)).First().AddOrEdit(null);
      DpaIdeToolWindows.PrintLists("counters", countersPage);
      var exe = typeof(DpaIdeJob).Assembly.Location;
      ProcessResult run = null;
      DpaBackendJob.WaitUntil(() => !string.IsNullOrEmpty((run = DpaBackendJob.ProcessStarting(lifetime, frontend, exe)).CollectorSessionArgs.EventCountersProviders), TimeSpan.FromSeconds(10));
      var counters = run.CollectorSessionArgs.EventCountersProviders;
      Console.WriteLine($"counters: {runtime.ProviderName} on -> backend's answer to a run: session {run.MediatorSessionId}, counters {counters}, " +
                        $"monitoring session {(monitoring.Sessions.ContainsKey((long) run.MediatorSessionId) ? "yes" : "none")}");
      // The user picks "only during debugging": the backend rebuilds its monitoring scope, and a run without the debugger is
      // no longer monitored.
      controls.OfType<BeSettingControl<MonitoringStartMode>>().Single().Value = MonitoringStartMode.StartWithoutDebugging;
      DpaBackendJob.WaitUntil(() => !frontend.MonitoringReady.Value, TimeSpan.FromSeconds(10));
      DpaBackendJob.WaitUntil(() => frontend.MonitoringReady.Value, TimeSpan.FromSeconds(30));
      run = DpaBackendJob.ProcessStarting(lifetime, frontend, exe);
      var monitored = monitoring.Sessions.ContainsKey((long) run.MediatorSessionId);
      Console.WriteLine($"options page: start mode only during debugging -> backend's answer to a run without the debugger: session {run.MediatorSessionId}, " +
                        $"counters {run.CollectorSessionArgs.EventCountersProviders}, monitoring session {(monitored ? "yes" : "none")}");
      return (autoOpen, setting, counters, monitored);
    }

    /// <summary>The filtering options page as the options dialog shows it over the solution's settings; its edit dialog excludes the method.</summary>
    public static IdeDpaFilteringOptionsPage FilteringPage(Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution, string method) =>
      new(lifetime, new OptionsPageContext { IsRider = true }, new OptionsSettingsSmartContext(SolutionSettings(lifetime, solution)),
        new DpaIdeToolWindows.FrontendDialogs { Texts = [null, null, null, method] }, new JetBrains.IDE.UI.IconHost(), null, new HelpSystem(),
        solution.GetComponent<DPA.Core.SolutionComponents.SolutionScopeComponent>(), solution);

    /// <summary>The page's list of what is not analysed.</summary>
    public static BeStringList ExcludeList(IdeDpaFilteringOptionsPage page) =>
      page.Controls.SelectMany(control => DpaIdeToolWindows.Find<BeStringList>(control.Control)).Last();

    /// <summary>A threshold as the options pages store it in the solution's settings.</summary>
    public static void SetThreshold(Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution, IssueType type, long value) =>
      SolutionSettings(lifetime, solution).SetIndexedValue(DpaSettings.ThresholdsExpr, type, value);

    /// <summary>The settings the options pages read and write.</summary>
    private static IContextBoundSettingsStoreLive SolutionSettings(Lifetime lifetime, JetBrains.ProjectModel.HostSolution solution) =>
      solution.GetComponent<ISettingsStore>().BindToContextLive(lifetime, ContextRange.ApplicationWide);

    /// <summary>Runs the change and waits until the backend's answer changes the tool window's rows; prints and returns them.</summary>
    public static (List<string> Memory, List<string> Sql) ChangeRows(string what, DpaModel model, Action change)
    {
      List<string> Rows() => DpaIdeToolWindows.TabRows(model.MemoryTab.Value).Concat(DpaIdeToolWindows.TabRows(model.SqlTab.Value)).ToList();
      var before = Rows();
      change();
      DpaBackendJob.WaitUntil(() => !Rows().SequenceEqual(before), TimeSpan.FromSeconds(30));
      Console.WriteLine($"{what}:");
      return PrintTabs(model);
    }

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
      DpaBackendJob.WaitUntil(() => DpaIdeToolWindows.TabRows(model.MemoryTab.Value).Count + DpaIdeToolWindows.TabRows(model.SqlTab.Value).Count > 0, TimeSpan.FromSeconds(30));
      return PrintTabs(model);
    }

    private static (List<string> Memory, List<string> Sql) PrintTabs(DpaModel model)
    {
      var (memory, sql) = (DpaIdeToolWindows.TabRows(model.MemoryTab.Value), DpaIdeToolWindows.TabRows(model.SqlTab.Value));
      foreach (var (tab, rows) in new[] { ("allocations", memory), ("SQL", sql) })
      {
        Console.WriteLine($"IDE tool window, {tab} tab: {rows.Count} rows from the backend");
        rows.ForEach(row => Console.WriteLine("  " + row));
      }
      return (memory, sql);
    }
  }
}
