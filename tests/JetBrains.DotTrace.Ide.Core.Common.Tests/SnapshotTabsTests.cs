/*
 * Opens snapshot files through the viewer API in a started test IDE. It checks that the host
 * model's opened-snapshot list, selected path and tab names stay in step with the viewer's own
 * snapshot list. Snapshots can be closed from the host side by path or from the viewer side. The
 * last test opens a snapshot written with synthetic stacks and reads the call tree, top methods,
 * icicle grid and filters from its view.
 */
using System.IO;
using System.Linq;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

/// <summary>
/// xUnit runs tests in the same collection one after another. The third test assigns the static
/// Shell.Instance.
/// </summary>
[Collection("Shell.Instance")]
public class SnapshotTabsTests
{
  [Fact]
  public void ASnapshotOpenedThroughTheViewerApiIsListedAndClosedByItsPath()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var solution = ide.OpenSolution();
    var host = solution.GetComponent<RiderDotTraceHost>().RdHost;
    var viewer = solution.GetComponent<IDotTraceViewerApi>();
    var path = ide.WriteSnapshot("App", "App.exe", 0);

    viewer.OpenSnapshot(path, null);

    // The host keeps the path as a full-path string, while the viewer keeps the FileSystemPath
    // itself.
    Assert.Equal(path.FullPath, host.OpenedSnapshots.Single().Path);
    Assert.Equal(path.FullPath, host.OpenedSnapshotPath.Value);
    Assert.Equal(path, viewer.Snapshots.Single().SnapshotPath);
    // A close request fired from the host side with the full path empties both the host's list and
    // the viewer's list.
    host.CloseSnapshotByPathRequest.Fire(path.FullPath);
    Assert.Empty(host.OpenedSnapshots);
    Assert.Empty(viewer.Snapshots);
  }

  [Fact]
  public void AnOpenPathIsOnlySelectedASameNamedSnapshotIsNumberedAndAnUnknownFileIsNotOpened()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var solution = ide.OpenSolution();
    var host = solution.GetComponent<RiderDotTraceHost>().RdHost;
    var viewer = solution.GetComponent<IDotTraceViewerApi>();
    var first = ide.WriteSnapshot("App", "App.exe", 0);
    var other = ide.Storage / "other";
    Directory.CreateDirectory(other.FullPath);
    var second = ide.WriteSnapshot("App", "App.exe", 0, folder: other);
    var unknown = ide.Storage / "notes.dtp";
    File.WriteAllText(unknown.FullPath, "not a snapshot");

    viewer.OpenSnapshot(first, null);
    viewer.OpenSnapshot(second, null);
    // Opening a path that is already open only selects it again, so the list still holds two
    // entries afterwards.
    viewer.OpenSnapshot(first, null);
    // The file holds plain text, so opening it adds no entry.
    viewer.OpenSnapshot(unknown, null);

    // The second file has the same name in another folder, so its tab gets " #2" appended.
    Assert.Equal(new[] { "App.dtp", "App.dtp #2" }, host.OpenedSnapshots.Select(s => s.TabName.Value));
    // The first path is selected because reopening it selected it again after the second was
    // opened.
    Assert.Equal(first.FullPath, host.OpenedSnapshotPath.Value);
    // Closing through the viewer API selects the neighbouring tab.
    viewer.Snapshots.First(s => s.SnapshotPath == first).CloseSnapshot();
    Assert.Equal(second.FullPath, host.OpenedSnapshotPath.Value);
    Assert.Equal(second, viewer.Snapshots.Single().SnapshotPath);
  }

  [Fact]
  public void ASnapshotOpenedThroughTheViewerApiShowsItsCallTreeTopMethodsFlameGraphAndFilters()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var solution = ide.OpenSolution();
    ReSharper.Resources.Shell.Shell.Instance = ide.Shell;
    var host = solution.GetComponent<RiderDotTraceHost>().RdHost;
    // Each key is a stack of frames joined by ";", with the thread name first. Each value is that
    // stack's time in milliseconds.
    var stacks = new System.Collections.Generic.Dictionary<string, double>
    {
      ["Main thread;App.Main;App.Run"] = 300, ["Main thread;App.Main"] = 50, ["Worker;App.Run"] = 100
    };
    var path = ide.WriteSnapshot("App", "App.exe", 0, info: new JetBrains.Common.SnapshotManagement.SnapshotInfo { Stacks = stacks });

    solution.GetComponent<IDotTraceViewerApi>().OpenSnapshot(path, null);

    var view = Assert.IsType<JetBrains.Rider.Model.BeSnapshot>(host.OpenedSnapshots.Single().View.Value);
    string[] Rows(BeControl grid) => ((BeTreeGrid) grid).Rows.Select(r => string.Join(" ", r.Cells.Cast<BeLabel>().Select(c => c.Text.Value))).ToArray();
    // Inclusive times add up along the tree. Main thread has 300 + 50 = 350. App.Main under it has
    // 350, and App.Run under that has 300. Worker has 100, and its App.Run has 100. Child rows are
    // indented by two spaces per level.
    Assert.Equal(new[] { "Main thread 350 ms", "  App.Main 350 ms", "    App.Run 300 ms", "Worker 100 ms", "  App.Run 100 ms" }, Rows(view.CallTree));
    // Top methods add the time of stacks that end in a method across threads. App.Run gets 300 +
    // 100 = 400, and App.Main gets the 50 of the stack that ends there.
    Assert.Equal(new[] { "App.Run 400 ms", "App.Main 50 ms" }, Rows(view.TopMethods));
    Assert.Equal(3, ((BeGrid) view.Icicle).Children.Count);
    Assert.Contains(((BeToolbar) view.FiltersPanel).Items.OfType<JetBrains.Rider.Model.EnumFilterButton>(), b => b.Header == "Threads");
  }
}
