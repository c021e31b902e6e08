using System.IO;
using System.Linq;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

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

    Assert.Equal(path.FullPath, host.OpenedSnapshots.Single().Path);
    Assert.Equal(path.FullPath, host.OpenedSnapshotPath.Value);
    Assert.Equal(path, viewer.Snapshots.Single().SnapshotPath);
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
    viewer.OpenSnapshot(first, null);
    viewer.OpenSnapshot(unknown, null);

    Assert.Equal(new[] { "App.dtp", "App.dtp #2" }, host.OpenedSnapshots.Select(s => s.TabName.Value));
    Assert.Equal(first.FullPath, host.OpenedSnapshotPath.Value);
    // Closing through the viewer API selects the neighbouring tab.
    viewer.Snapshots.First(s => s.SnapshotPath == first).CloseSnapshot();
    Assert.Equal(second.FullPath, host.OpenedSnapshotPath.Value);
    Assert.Equal(second, viewer.Snapshots.Single().SnapshotPath);
  }
}
