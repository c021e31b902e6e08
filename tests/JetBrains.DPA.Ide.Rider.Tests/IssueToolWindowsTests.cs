using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.ShellComponents;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using JetBrains.Application.Settings;
using Host.Jobs;
using JetBrains.Application.UI.Components;
using JetBrains.DPA.Ide.Core.Actions;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.Tests
{
  public class IssueToolWindowsTests
  {
    private static (DpaIdeJob.FedIssues, JetBrains.ProjectModel.HostSolution, AllocationIssuesToolWindow, SqlIssuesToolWindow, Builder) Start(Lifetime lifetime)
    {
      var job = new DpaIdeJob();
      job.RunIndicator(lifetime, new List<StatusBarInfo>());
      var issues = (DpaIdeJob.FedIssues) job.Builder.Build<ICodebaseFilterService>();
      var solution = DpaIdeToolWindows.Register(lifetime, job.Builder,
        new SolutionStatistics(DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>()));
      issues.Follow(lifetime, solution.GetComponent<FilterSettings>().FilterState);
      return (issues, solution, job.Builder.Build<AllocationIssuesToolWindow>(), job.Builder.Build<SqlIssuesToolWindow>(), job.Builder);
    }

    private static long[] Rows(IssuesToolWindowBase window) =>
      DpaIdeToolWindows.Grid(window).Rows.Select(row => long.Parse(((GridIssueNode) row.Node).IssueId.ToString())).ToArray();

    [Fact]
    public void ToolWindowsShowTheirIssuesAndTheGridsActionsChangeThem()
    {
      using var definition = new LifetimeDefinition();
      var (issues, solution, allocations, sql, _) = Start(definition.Lifetime);
      issues.Run((1, IssueType.AllocationLoh), (2, IssueType.AllocationClosure), (3, IssueType.SqlCommandCount));
      // The larger allocation first; each window takes only its own issue types.
      Assert.Equal(new long[] { 2, 1 }, Rows(allocations));
      Assert.Equal(new long[] { 3 }, Rows(sql));

      DpaIdeToolWindows.Execute(new(new CopySummaryAction()), solution, allocations, new IssueId(2));
      Assert.Contains("2.0 MB", Shell.Instance.GetComponent<Clipboard>().Text);

      DpaIdeToolWindows.Execute(new(new ExcludeByMethodAction()), solution, allocations, new IssueId(2));
      Assert.Equal(new long[] { 1 }, Rows(allocations));

      DpaIdeToolWindows.Execute(new(new MarkAsFixedAction()), solution, sql, new IssueId(3));
      Assert.Empty(Rows(sql));
    }

    [Fact]
    public void IssuesRemovedFromTheRunLeaveTheWindowAndNewOnesKeepItsOrder()
    {
      using var definition = new LifetimeDefinition();
      var (issues, _, allocations, _, _) = Start(definition.Lifetime);
      issues.Run((1, IssueType.AllocationLoh), (3, IssueType.AllocationTopSoh));
      issues.Run((2, IssueType.AllocationClosure));
      Assert.Equal(new long[] { 3, 2, 1 }, Rows(allocations));

      issues.Fix(2);
      Assert.Equal(new long[] { 3, 1 }, Rows(allocations));
    }
  
    [Fact]
    public void ThresholdStoredByTheOptionsPageReachesTheBackendThroughTheSetter()
    {
      using var definition = new LifetimeDefinition();
      var (issues, _, allocations, _, builder) = Start(definition.Lifetime);
      issues.Run((1, IssueType.AllocationLoh), (2, IssueType.AllocationClosure));
      var (_, backend) = DpaIdeSettings.Connect(definition.Lifetime, builder);
      issues.FollowThresholds(definition.Lifetime, backend);
      Assert.Equal(50L * 1024 * 1024, backend.Thresholds.Value[IssueType.AllocationLoh]);

      builder.Build<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide)
        .SetIndexedValue(DpaSettings.ThresholdsExpr, IssueType.AllocationLoh, 1_572_864L);
      Assert.Equal(1_572_864L, backend.Thresholds.Value[IssueType.AllocationLoh]);
      Assert.Equal(new long[] { 2 }, Rows(allocations));
    }

    [Fact]
    public void ShowingTheToolWindowFillsItsTabsOnceAndTheThresholdsTabFollowsTheSettings()
    {
      using var definition = new LifetimeDefinition();
      var (_, _, allocations, sql, builder) = Start(definition.Lifetime);
      var (frontend, _) = DpaIdeSettings.Connect(definition.Lifetime, builder);
      var model = builder.Build<DpaModel>();
      DpaIdeToolWindows.Show(definition.Lifetime, builder, model);
      Assert.Equal((allocations.Content, sql.Content), (model.MemoryTab.Value, model.SqlTab.Value));
      var loh = new global::DPA.Core.Presentation.Impl.LohAllocationIssueThresholdSettings();
      var rows = ((JetBrains.Rider.Model.UIAutomation.BeGrid) model.ThresholdsTab.Value).Children
        .Cast<JetBrains.Rider.Model.UIAutomation.BeLabel>();
      Assert.Contains($"{loh.Name}: 50 {loh.Units}", rows.Select(row => (string) row.Text));

      frontend.SetThreshold(IssueType.AllocationLoh, 1_572_864L);
      Assert.Contains($"{loh.Name}: 2 {loh.Units}", rows.Select(row => (string) row.Text));

      // Shown again later, the tabs are not filled anew.
      model.MemoryTab.Value = null;
      model.IsToolWindowVisible.Value = false;
      model.IsToolWindowVisible.Value = true;
      Assert.Null(model.MemoryTab.Value);
    }

    [Fact]
    public void MonitoringSettingsAndTheOptionsPagesStartModeReachTheBackendAndTheFrontendsChangeComesBack()
    {
      using var definition = new LifetimeDefinition();
      var (_, _, _, _, builder) = Start(definition.Lifetime);
      DpaIdeSettings.Connect(definition.Lifetime, builder);
      var backend = DpaIdeSettings.ConnectMonitoring(definition.Lifetime, builder);
      var settings = builder.Build<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide);
      Assert.Equal(System.TimeSpan.FromSeconds(1), backend.SqlCommandDurationInspectionThreshold.Value);

      settings.SetValue(Monitoring.Settings.MonitoringSettings.SqlCommandDurationInspectionThresholdExpr, 2.5);
      var page = new Monitoring.Options.MonitoringOptionsPage(definition.Lifetime, new JetBrains.Application.UI.Options.OptionsPageContext(),
        new JetBrains.Application.UI.Options.OptionsDialog.OptionsSettingsSmartContext(settings), new JetBrains.IDE.UI.IconHost(), new JetBrains.Application.UI.Help.HelpSystem());
      page.Controls.Select(control => control.Control).OfType<JetBrains.IDE.UI.Options.BeSettingControl<MonitoringStartMode>>().Single().Value =
        MonitoringStartMode.StartWithoutDebugging;
      Assert.Equal((System.TimeSpan.FromSeconds(2.5), MonitoringStartMode.StartWithoutDebugging),
        (backend.SqlCommandDurationInspectionThreshold.Value, backend.StartMode.Value));

      settings.SetIndexedValue(Monitoring.Settings.MonitoringSettings.CountersExpr, "System.Runtime", true);
      Assert.Equal("System.Runtime", Assert.Single(backend.EventCountersProviders.Value!).ProviderName);

      builder.Build<JetBrains.DPA.Protocol.Core.DpaProtocolSolution>().ToolwindowAutoOpen.Value = true;
      Assert.True(settings.GetValue(Monitoring.Settings.MonitoringSettings.ToolwindowAutoOpenExpr));
    }
  }
}
