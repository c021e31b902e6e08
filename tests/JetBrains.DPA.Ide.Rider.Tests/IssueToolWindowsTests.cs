/*
 * Tests the tool windows against the backend; Run starts the DPA scopes in a fresh folder and
 * shows a run's issues. Grid actions change the rows the backend sends: copy summary, exclude by
 * method and mark as fixed. The status bar count follows those rows. Thresholds stored in the
 * solution's settings reach the backend, and the filtering page's exclude list adds a method
 * filter. ChangeRows runs an action and returns the memory and SQL rows that follow it.
 */
using System.IO;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.Settings;
using Host.Jobs;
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
      // Returns the DPA model so the tests can read the tabs and the status bar.
      return (solution, solution.GetProtocolSolution().GetDpaModel());
    }

    [Fact]
    public void TheGridsActionsChangeTheRowsTheBackendSendsAndTheStatusBarFollows()
    {
      using var definition = new LifetimeDefinition();
      var (solution, model) = Run(definition.Lifetime);
      // The run already yields issues, so the status bar warns before any change.
      Assert.Equal(StatusBarState.Warn, model.StatusBarInfo.Value.State);
      // 1_572_864 is 1.5 × 1 048 576; lowering the LOH threshold to it brings the larger LOH
      // allocation into the rows.
      DpaIdeJob.ChangeRows("LOH threshold lowered", model, () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationLoh, 1_572_864));
      var loh = DpaIdeToolWindows.IssueOf(model.MemoryTab.Value, IssueType.AllocationLoh);
      DpaIdeToolWindows.Execute(new(new CopySummaryAction()), solution, model.MemoryTab.Value, loh);
      // The copied summary shows the LOH allocation size as 2.0 MB.
      Assert.Contains("2.0 MB", solution.GetComponent<Clipboard>().Text);

      var (memory, _) = DpaIdeJob.ChangeRows("exclude by method", model,
        () => DpaIdeToolWindows.Execute(new(new ExcludeByMethodAction()), solution, model.MemoryTab.Value, loh));
      Assert.DoesNotContain(memory, row => row.StartsWith("AllocationLoh"));

      var sql = DpaIdeToolWindows.IssueOf(model.SqlTab.Value, IssueType.SqlCommandDuration);
      var (_, sqlRows) = DpaIdeJob.ChangeRows("mark as fixed", model,
        () => DpaIdeToolWindows.Execute(new(new MarkAsFixedAction()), solution, model.SqlTab.Value, sql));
      Assert.DoesNotContain(sqlRows, row => row.StartsWith("SqlCommandDuration"));
      // The status bar count equals the rows left in the memory and SQL tabs together.
      Assert.Equal(memory.Count + sqlRows.Count, model.StatusBarInfo.Value.IssuesCount);
    }

    [Fact]
    public void AThresholdStoredInTheSolutionsSettingsReachesTheBackendAndChangesTheRows()
    {
      using var definition = new LifetimeDefinition();
      var (solution, model) = Run(definition.Lifetime);
      // With default thresholds the run gives no memory rows.
      Assert.Empty(DpaIdeToolWindows.TabRows(model.MemoryTab.Value));
      var (memory, _) = DpaIdeJob.ChangeRows("LOH threshold lowered", model,
        () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationLoh, 1_572_864));
      Assert.Equal("AllocationLoh", Assert.Single(memory).Split(':')[0]);
      var loh = new LohAllocationIssueThresholdSettings();
      // The stored 1 572 864 (1.5 × 1 048 576) is printed as 2 in the LOH threshold's units.
      Assert.Contains($"{loh.Name}: 2 {loh.Units}", DpaIdeToolWindows.PrintThresholds(model));
      // A smaller issue that comes in takes its place under the larger one.
      (memory, _) = DpaIdeJob.ChangeRows("closure threshold lowered", model,
        () => DpaIdeJob.SetThreshold(definition.Lifetime, solution, IssueType.AllocationClosure, 100 * 1024));
      // Rows keep the larger issue first: LOH, then the closure.
      Assert.Equal(new[] { "AllocationLoh", "AllocationClosure" }, memory.Select(row => row.Split(':')[0]));

      // The filtering options page's edit dialog excludes the closure's method; its list presents the filter.
      var page = DpaIdeJob.FilteringPage(definition.Lifetime, solution, "BuildFilter");
      (memory, _) = DpaIdeJob.ChangeRows("exclude filter added", model, () => DpaIdeJob.ExcludeList(page).AddOrEdit(null));
      Assert.Equal("AllocationLoh", Assert.Single(memory).Split(':')[0]);
      // The page's list shows the new filter as a checked method entry.
      Assert.Contains(DpaIdeToolWindows.PrintLists("filtering", page), line => line.EndsWith("[x] Method BuildFilter"));
    }

    [Fact]
    public void TheMonitoringSettingsGoFromTheEntryPointsScopeToTheBackendAndTheFrontendsChangeComesBack()
    {
      using var definition = new LifetimeDefinition();
      var (solution, frontend) = DpaIdeEntryPoint.Start(definition.Lifetime, Directory.CreateTempSubdirectory("dpa-ide").FullName);
      var (autoOpen, setting, counters, monitoredWithoutDebugger) = DpaIdeJob.ShowMonitoringSettings(definition.Lifetime, solution, frontend);
      // The first three values come back as true, false and false; the counters string is checked
      // separately.
      Assert.Equal((true, false, false), (autoOpen, setting, monitoredWithoutDebugger));
      // The counters setting begins with the System.Runtime provider.
      Assert.StartsWith("System.Runtime:", counters);
    }
  }
}
