/*
 * Drives the disk-management toolbar that appears on the solution's DotTrace host. It exists only
 * while the tool window is visible, shows the total size of the temporary snapshots, links to the
 * options page, and removes the snapshots after a confirmation dialog answered through
 * ide.Frontend. Toolbar reads the size label and the two links from the toolbar grid.
 */
using System.Linq;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui.DiskManagement;
using JetBrains.IDE.UI.Extensions;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class DiskToolbarTests
{
  /// <summary>
  /// Assumes the grid has exactly one live label and that its links come in the order cleanup, then
  /// configure.
  /// </summary>
  private static (string Size, BeControls.BeLink Cleanup, BeControls.BeLink Configure) Toolbar(JetBrains.Rider.Model.DotTraceHost host)
  {
    var grid = (BeGrid) host.DiskManagementToolbar.Value;
    var links = grid.Children.OfType<BeControls.BeLink>().ToArray();
    return (grid.Children.OfType<BeLiveLabel>().Single().Text, links[0], links[1]);
  }

  [Fact]
  public void DiskToolbarShowsTheTemporarySnapshotsSizeAndItsCleanupRemovesThemAfterConfirmation()
  {
    using var ide = new ProfilerIde();
    ide.Settings.IsAutoCleanupByDateEnabled.Value = false;
    ide.WriteSnapshot("one", "App.exe", 0, 1536);
    ide.WriteSnapshot("two", "App.exe", 0, 1024);
    var snapshots = ide.Start();
    var solution = ide.OpenSolution();
    var host = solution.GetComponent<DotTraceHostContainerBase>().RdHost;
    solution.GetComponent<DiskManagementControlFactory>();

    // Before the tool window is shown, the host has no toolbar.
    Assert.Null(host.DiskManagementToolbar.Value);
    host.IsToolWindowVisible.Value = true;
    var toolbar = Toolbar(host);
    // 1536 + 1024 = 2560 bytes, which is 2560 / 1024 = 2.5 KB.
    Assert.Equal("2.5 KB", toolbar.Size);
    Assert.True(toolbar.Cleanup.Enabled.Value);

    toolbar.Configure.OnClick();
    Assert.Equal("DotTraceVsGeneral", ide.Frontend.OpenedOptionsPage);

    ide.Frontend.Answer = 1; // "No" keeps the snapshots.
    toolbar.Cleanup.OnClick();
    Assert.Equal(2, snapshots.TempSnapshots.Count);

    // Answer 0 presses the dialog's first button, which confirms. The cleanup then empties the
    // list and disables its own link.
    ide.Frontend.Answer = 0;
    toolbar.Cleanup.OnClick();
    Assert.Empty(snapshots.TempSnapshots);
    Assert.False(toolbar.Cleanup.Enabled.Value);

    host.IsToolWindowVisible.Value = false;
    // Hiding the tool window removes the toolbar again.
    Assert.Null(host.DiskManagementToolbar.Value);
  }
}
