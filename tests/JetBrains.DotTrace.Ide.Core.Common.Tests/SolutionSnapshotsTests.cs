/*
 * Writes snapshots into the test IDE's storage before start. It then sets the startup projects'
 * outputs through StartupProjectPathNotifier and reads which snapshots the solution's sessions
 * provider and the tool window list keep. A snapshot belongs to the solution when its process name
 * or one of its modules matches an output's file name. Later output changes and newly recorded
 * snapshots update the list without another initialization.
 */
using System.IO;
using System.Linq;
using JetBrains.Common.SnapshotManagement;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.StartupProjects;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class SolutionSnapshotsTests
{
  /// <summary>
  /// Places each given file name under /solution/bin.
  /// </summary>
  private static FileSystemPath[] Outputs(params string[] names) =>
    System.Array.ConvertAll(names, n => FileSystemPath.Parse(Path.Combine("/solution/bin", n)));

  [Fact]
  public void SnapshotListShowsTheSnapshotsOfTheStartupProjectsOutputsAndFollowsTheirChanges()
  {
    using var ide = new ProfilerIde();
    ide.WriteSnapshot("by-process", "App.exe", 0);
    // The module sits in a different folder from the output /solution/bin/Lib.dll, yet the
    // snapshot is kept. The match therefore goes by file name.
    ide.WriteSnapshot("by-module", "dotnet", 0, info: new SnapshotInfo { Modules = { "/any/where/Lib.dll" } });
    ide.WriteSnapshot("other", "Other.exe", 0);
    ide.Start();
    var solution = ide.OpenSolution();
    var notifier = solution.GetComponent<StartupProjectPathNotifier>();
    var sessions = solution.GetComponent<ISolutionSessionsProvider>();

    notifier.SetOutputs(Outputs("App.exe", "Lib.dll"), false);
    // The list is initialized once here. After that, the output change below updates Snapshots
    // with no further call.
    sessions.InitializeSnapshotsIfNeeded();
    Assert.Equal(new[] { "by-module", "by-process" }, ProfilerIde.Names(sessions.Snapshots));

    notifier.SetOutputs(Outputs("Other.exe"), false);
    Assert.Equal(new[] { "other" }, ProfilerIde.Names(sessions.Snapshots));

    // A snapshot taken later joins the list when it belongs to the solution.
    ide.Shell.GetComponent<IRecentSnapshotsCollection>().AddSnapshot(ide.WriteSnapshot("later", "Other.exe", 0));
    Assert.Equal(new[] { "later", "other" }, ProfilerIde.Names(sessions.Snapshots));
  }

  [Fact]
  public void WebSolutionsKeepTheSnapshotsOfIisRunsOnly()
  {
    using var ide = new ProfilerIde();
    ide.WriteSnapshot("iis", "iisexpress.exe", 0, info: new SnapshotInfo { Configuration = new ProfileConfiguration { Argument = new IISExpressArgument() } });
    ide.WriteSnapshot("standalone", "Tool.exe", 0, info: new SnapshotInfo { Configuration = new ProfileConfiguration { Argument = new StandaloneArgument() } });
    ide.Start();
    var solution = ide.OpenSolution();
    var sessions = solution.GetComponent<ISolutionSessionsProvider>();

    // With the flag true only the snapshot whose configuration argument is IISExpressArgument is
    // kept, even though no output name matches it.
    solution.GetComponent<StartupProjectPathNotifier>().SetOutputs(Outputs("Web.dll"), true);
    sessions.InitializeSnapshotsIfNeeded();
    Assert.Equal(new[] { "iis" }, ProfilerIde.Names(sessions.Snapshots));

    solution.GetComponent<StartupProjectPathNotifier>().SetOutputs(Outputs("Web.dll"), false);
    // With the flag false, Web.dll matches neither iisexpress.exe nor Tool.exe, so nothing is
    // kept.
    Assert.Empty(sessions.Snapshots);
  }

  [Fact]
  public void TheToolWindowsListShowsTheSolutionsSnapshotsNewestFirstAndAllOnceTheFilterIsOff()
  {
    using var ide = new ProfilerIde();
    // The last argument orders snapshots by age: 3 is older than 1, and 0 is the newest.
    ide.WriteSnapshot("old", "App.exe", 3);
    ide.WriteSnapshot("new", "App.exe", 1);
    ide.WriteSnapshot("other", "Other.exe", 0);
    ide.Start();
    var solution = ide.OpenSolution();
    solution.GetComponent<StartupProjectPathNotifier>().SetOutputs(Outputs("App.exe"), false);
    var list = solution.GetComponent<RiderDotTraceHost>().RdHost.SnapshotsView.Value;
    // Reads the rows in display order by mapping each view index through ViewToModelMap into
    // Items.
    string[] Shown() => list.ViewToModelMap.Value.Select(i => list.Items[i].Application).ToArray();

    Assert.Equal(new[] { "new", "old" }, Shown());
    list.FilterBySolution.Value = false;
    // Turning the solution filter off adds "other", which is the newest at age 0, so it comes
    // first.
    Assert.Equal(new[] { "other", "new", "old" }, Shown());
  }
}
