using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Settings;
using Host.Jobs;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Components;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.Tests
{
  [Collection("IDE shell")]
  public class IssueToolWindowsTests
  {
    // The solution's DPA scopes with the real backend, showing the issues of a run's events.
    private static (HostSolution, DpaModel) Run(Lifetime lifetime)
    {
      var (solution, frontend) = DpaIdeEntryPoint.Start(lifetime, Directory.CreateTempSubdirectory("dpa-ide").FullName);
      DpaIdeJob.ShowRunIssues(lifetime, solution, DpaIdeJob.AnnounceRun(lifetime, solution, frontend));
      return (solution, solution.GetProtocolSolution().GetDpaModel());
    }

    [Fact]
    public void TheGridsActionsChangeTheRowsTheBackendSendsAndTheStatusBarFollows()
    {
      using var definition = new LifetimeDefinition();
      var (solution, model) = Run(definition.Lifetime);
      Assert.Equal(StatusBarState.Warn, model.StatusBarInfo.Value.State);
      DpaIdeJob.ChangeRows("LOH threshold lowered", model, () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationLoh, 1_572_864));
      var loh = DpaIdeToolWindows.IssueOf(model.MemoryTab.Value, IssueType.AllocationLoh);
      DpaIdeToolWindows.Execute(new(new CopySummaryAction()), solution, model.MemoryTab.Value, loh);
      Assert.Contains("2.0 MB", solution.GetComponent<Clipboard>().Text);

      var (memory, _) = DpaIdeJob.ChangeRows("exclude by method", model,
        () => DpaIdeToolWindows.Execute(new(new ExcludeByMethodAction()), solution, model.MemoryTab.Value, loh));
      Assert.DoesNotContain(memory, row => row.StartsWith("AllocationLoh"));

      var sql = DpaIdeToolWindows.IssueOf(model.SqlTab.Value, IssueType.SqlCommandDuration);
      var (_, sqlRows) = DpaIdeJob.ChangeRows("mark as fixed", model,
        () => DpaIdeToolWindows.Execute(new(new MarkAsFixedAction()), solution, model.SqlTab.Value, sql));
      Assert.DoesNotContain(sqlRows, row => row.StartsWith("SqlCommandDuration"));
      Assert.Equal(memory.Count + sqlRows.Count, model.StatusBarInfo.Value.IssuesCount);
    }

    [Fact]
    public void AThresholdStoredInTheSolutionsSettingsReachesTheBackendAndChangesTheRows()
    {
      using var definition = new LifetimeDefinition();
      var (solution, model) = Run(definition.Lifetime);
      Assert.Empty(DpaIdeToolWindows.TabRows(model.MemoryTab.Value));
      var (memory, _) = DpaIdeJob.ChangeRows("LOH threshold lowered", model,
        () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationLoh, 1_572_864));
      Assert.Equal("AllocationLoh", Assert.Single(memory).Split(':')[0]);
      var loh = new LohAllocationIssueThresholdSettings();
      Assert.Contains($"{loh.Name}: 2 {loh.Units}", DpaIdeToolWindows.PrintThresholds(model));
      // A smaller issue that comes in takes its place under the larger one.
      (memory, _) = DpaIdeJob.ChangeRows("closure threshold lowered", model,
        () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationClosure, 100 * 1024));
      Assert.Equal(new[] { "AllocationLoh", "AllocationClosure" }, memory.Select(row => row.Split(':')[0]));

      // The filtering options page's edit dialog excludes the closure's method; its list presents the filter.
      var page = DpaIdeJob.FilteringPage(definition.Lifetime, solution, "BuildFilter");
      (memory, _) = DpaIdeJob.ChangeRows("exclude filter added", model, () => DpaIdeJob.ExcludeList(page).AddOrEdit(null));
      Assert.Equal("AllocationLoh", Assert.Single(memory).Split(':')[0]);
      Assert.Contains(DpaIdeToolWindows.PrintLists("filtering", page), line => line.EndsWith("[x] Method BuildFilter"));
    }

    [Fact]
    public void MonitoringSettingsAndTheOptionsPagesStartModeReachTheBackendAndTheFrontendsChangeComesBack()
    {
      using var definition = new LifetimeDefinition();
      var solution = new HostSolution(definition.Lifetime, new JetBrains.Application.Components.ComponentContainer(definition.Lifetime).Compose());
      var (backend, protocol, store) = DpaIdeSettings.ConnectMonitoring(definition.Lifetime, solution);
      var settings = store.BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide);
      Assert.Equal(System.TimeSpan.FromSeconds(1), backend.SqlCommandDurationInspectionThreshold.Value);

      settings.SetValue(Monitoring.Settings.MonitoringSettings.SqlCommandDurationInspectionThresholdExpr, 2.5);
      var page = new Monitoring.Options.MonitoringOptionsPage(definition.Lifetime, new JetBrains.Application.UI.Options.OptionsPageContext(),
        new JetBrains.Application.UI.Options.OptionsDialog.OptionsSettingsSmartContext(settings), new JetBrains.IDE.UI.IconHost(), new JetBrains.Application.UI.Help.HelpSystem());
      page.Controls.Select(control => control.Control).OfType<JetBrains.IDE.UI.Options.BeSettingControl<MonitoringStartMode>>().Single().Value =
        MonitoringStartMode.StartWithoutDebugging;
      Assert.Equal((System.TimeSpan.FromSeconds(2.5), MonitoringStartMode.StartWithoutDebugging),
        (backend.SqlCommandDurationInspectionThreshold.Value, backend.StartMode.Value));

      // The counters options page adds a provider through its edit dialog, switched on.
      var counters = new Monitoring.Options.MonitoringCountersOptionsPage(definition.Lifetime, new JetBrains.Application.UI.Options.OptionsPageContext(),
        new JetBrains.Application.UI.Options.OptionsDialog.OptionsSettingsSmartContext(settings), new DpaIdeToolWindows.FrontendDialogs { Texts = ["System.Runtime", "{9ed0ba5f-0da4-4e45-9ad5-13a4e2b0d4c5}"] },
        new JetBrains.IDE.UI.IconHost(), null, new JetBrains.Application.UI.Help.HelpSystem());
      counters.Controls.SelectMany(control => DpaIdeToolWindows.Find<JetBrains.IDE.UI.Options.BeStringList>(control.Control)).First().AddOrEdit(null);
      Assert.Equal("System.Runtime", Assert.Single(backend.EventCountersProviders.Value!).ProviderName);

      protocol.ToolwindowAutoOpen.Value = true;
      Assert.True(settings.GetValue(Monitoring.Settings.MonitoringSettings.ToolwindowAutoOpenExpr));
    }
  }
}
