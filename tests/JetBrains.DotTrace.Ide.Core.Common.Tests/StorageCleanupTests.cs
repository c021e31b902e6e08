/*
 * Writes snapshots of given ages and sizes into the test IDE's storage and changes cleanup
 * settings. It checks what the recent snapshots collection, the disk folder and the disk
 * management tab still hold. Cleanup runs at start and again when the date or size settings
 * change. A snapshot added outside the storage root survives the date rule.
 */
using System.IO;
using System.Linq;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class StorageCleanupTests
{
  /// <summary>
  /// 2^30 bytes.
  /// </summary>
  private const long Gigabyte = 1L << 30;

  [Fact]
  public void CleanupRemovesTemporarySnapshotsOlderThanTheSetDays()
  {
    using var ide = new ProfilerIde();
    // The threshold is set before Start, so the 10-day-old snapshot is removed as the collection
    // starts.
    ide.Settings.CleanupByDateThreshold.Value = 7;
    ide.WriteSnapshot("fresh", "App.exe", 1);
    var old = ide.WriteSnapshot("old", "App.exe", 10);
    var saved = FileSystemPath.Parse(Path.Combine(ide.Storage.FullPath, "saved"));
    Directory.CreateDirectory(saved.FullPath);
    var snapshots = ide.Start();
    // A snapshot kept outside the storage folder is not temporary: the cleanup leaves it.
    snapshots.AddSnapshot(ide.WriteSnapshot("saved-old", "App.exe", 30, folder: saved));

    Assert.Equal(new[] { "fresh", "saved-old" }, ProfilerIde.Names(snapshots.Snapshots));
    // Cleanup deletes the file itself, not just the list entry.
    Assert.False(old.ExistsFile);

    // Fewer days take the next one; with the cleanup by days off nothing more goes.
    ide.Settings.IsAutoCleanupByDateEnabled.Value = false;
    // While cleanup by date is disabled, lowering the threshold removes nothing. Enabling it again
    // applies 0 days and drops "fresh" at age 1.
    ide.Settings.CleanupByDateThreshold.Value = 0;
    Assert.Equal(new[] { "fresh", "saved-old" }, ProfilerIde.Names(snapshots.Snapshots));
    ide.Settings.IsAutoCleanupByDateEnabled.Value = true;
    Assert.Equal(new[] { "saved-old" }, ProfilerIde.Names(snapshots.Snapshots));
  }

  [Fact]
  public void TheDiskTabShowsTheTemporarySnapshotsTheCleanupLeaves()
  {
    using var ide = new ProfilerIde();
    ide.Settings.CleanupByDateThreshold.Value = 7;
    ide.WriteSnapshot("fresh", "App.exe", 1);
    ide.WriteSnapshot("old", "App.exe", 10);
    ide.Start();
    var tab = (BeGrid) ide.OpenSolution().GetComponent<RiderDotTraceHost>().RdHost.DiskManagementTab.Value;
    // Takes the text of the second cell in each row of the tab's only tree grid.
    string[] Rows() => tab.Children.OfType<BeTreeGrid>().Single().Rows.Select(r => ((BeLiveLabel) r.Cells[1]).Text).ToArray();

    Assert.Equal(new[] { "fresh" }, Rows());
    ide.Settings.CleanupByDateThreshold.Value = 0;
    // The tab follows the threshold change: at 0 days "fresh" is gone from it too.
    Assert.Empty(Rows());
  }

  [Fact]
  public void CleanupBySizeKeepsTheNewestSnapshotsWithinTheSetGigabytes()
  {
    using var ide = new ProfilerIde();
    // Date cleanup is off, so only size decides what goes.
    ide.Settings.IsAutoCleanupByDateEnabled.Value = false;
    // The fourth argument is the file size, half a gigabyte here.
    ide.WriteSnapshot("newest", "App.exe", 1, Gigabyte / 2);
    ide.WriteSnapshot("middle", "App.exe", 2, Gigabyte / 2);
    ide.WriteSnapshot("oldest", "App.exe", 3, Gigabyte / 2);
    var snapshots = ide.Start();
    Assert.Equal(3, snapshots.Snapshots.Count);

    // The threshold is set before the size rule is enabled. Kept newest first: newest brings the
    // total to 0.5 GB and middle to 1.0 GB. Oldest would make 1.5 GB, over the 1 GB limit, so it
    // is removed.
    ide.Settings.CleanupBySizeThreshold.Value = 1;
    ide.Settings.IsAutoCleanupBySizeEnabled.Value = true;

    Assert.Equal(new[] { "middle", "newest" }, ProfilerIde.Names(snapshots.Snapshots));
    Assert.Equal(2, Directory.GetFiles(ide.Storage.FullPath, "*.dtp").Length);
  }
}
