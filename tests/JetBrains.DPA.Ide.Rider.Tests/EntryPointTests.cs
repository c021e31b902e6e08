/*
 * Tests the entry point that starts the solution's DPA scopes, with the backend, in a given
 * folder. It checks that the frontend reports ready and the IDE DPA component is enabled. It
 * checks that a setting stored by one start is read by a later start in the same folder. It also
 * checks that a run announced by the frontend gets collector parameters with flags, and that the
 * run's events come back as rows.
 */
using System.IO;
using Host.Jobs;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.Tests
{
  // The IDE's shell is one for the process: the tests that start the solution's DPA scopes run one after another.
  [Collection("IDE shell")]
  public class EntryPointTests
  {
    [Fact]
    public void EntryPointStartsTheBackendWhichReportsReady()
    {
      using var definition = new LifetimeDefinition();
      // A new temp folder for each test keeps stored settings apart.
      var (solution, frontend) = DpaIdeEntryPoint.Start(definition.Lifetime, Directory.CreateTempSubdirectory("dpa-ide").FullName);
      Assert.True(frontend.DpaReady.Value && frontend.MonitoringReady.Value);
      Assert.True(solution.GetComponent<ContainerComponents>().IsIdeDpaEnabledComponent.IsEnabled.Value);
    }

    [Fact]
    public void TheSolutionsSettingsAreThoseItsFolderKeeps()
    {
      var folder = Directory.CreateTempSubdirectory("dpa-ide").FullName;
      // The first lifetime ends at the closing brace, before the second start reads the same
      // folder.
      using (var first = new LifetimeDefinition())
      {
        var (solution, _) = DpaIdeEntryPoint.Start(first.Lifetime, folder);
        // The start mode is written application-wide through the solution's settings store.
        solution.GetComponent<JetBrains.Application.Settings.ISettingsStore>().BindToContextLive(first.Lifetime, JetBrains.Application.Settings.ContextRange.ApplicationWide)
          .SetValue(Monitoring.Settings.MonitoringSettings.StartModeExpr, global::DPA.Core.Settings.MonitoringStartMode.StartWithoutDebugging);
      }
      using var second = new LifetimeDefinition();
      var (again, _) = DpaIdeEntryPoint.Start(second.Lifetime, folder);
      // The second start's model holds the value the first start stored.
      Assert.Equal(global::DPA.Core.Settings.MonitoringStartMode.StartWithoutDebugging,
        again.GetProtocolSolution().GetDpaModel().MonitoringStartMode.Value);
    }

    [Fact]
    public void ARunAnnouncedByTheFrontendGetsItsCollectorParameters()
    {
      using var definition = new LifetimeDefinition();
      var (_, frontend) = DpaIdeEntryPoint.Start(definition.Lifetime, Directory.CreateTempSubdirectory("dpa-ide").FullName);
      // The announced process uses the path of the assembly that contains DpaIdeJob.
      var result = DpaBackendJob.ProcessStarting(definition.Lifetime, frontend, typeof(DpaIdeJob).Assembly.Location);
      Assert.Equal(JetBrains.Rider.Model.SessionResult.Success, result.Result);
      // A success result must carry collector flags that are not zero.
      Assert.NotEqual(0UL, result.CollectorSessionArgs.Flags);
    }

    [Fact]
    public void TheRunsEventsComeBackFromTheBackendAsRowsOfTheIdesToolWindow()
    {
      using var definition = new LifetimeDefinition();
      var (solution, frontend) = DpaIdeEntryPoint.Start(definition.Lifetime, Directory.CreateTempSubdirectory("dpa-ide").FullName);
      var (_, sql) = DpaIdeJob.ShowRunIssues(definition.Lifetime, solution, DpaIdeJob.AnnounceRun(definition.Lifetime, solution, frontend));
      // The run's SQL duration event of 750 ms comes back as a row that names
      // DbCommand.ExecuteReader.
      Assert.Contains(sql, row => row.StartsWith("SqlCommandDuration: 750 ms") && row.Contains("DbCommand.ExecuteReader"));
    }
  }
}
