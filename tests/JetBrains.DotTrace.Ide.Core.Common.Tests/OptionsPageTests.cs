/*
 * Opens the dotTrace general options page in a ProfilerIde and edits its controls, found by type
 * through ProfilerIdeJob.Find. The first test checks that the storage folder and cleanup settings
 * change only after OnOk. It relies on control order: the first spinner sets the date threshold,
 * the last spinner the size threshold, and the last checkbox the size cleanup. The second test
 * checks how the folder chooser validates a path.
 */
using System.IO;
using System.Linq;
using JetBrains.IDE.UI.Options;
using JetBrains.Rider.Model.UIAutomation;
using Host.Jobs;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class OptionsPageTests
{
  [Fact]
  public void GeneralPageChangesTheStorageFolderAndTheCleanupOnlyOnOk()
  {
    using var ide = new ProfilerIde();
    var page = ProfilerIdeJob.OpenGeneralOptionsPage(ide.Shell);
    var newStorage = Path.Combine(ide.Storage.FullPath, "moved");
    ProfilerIdeJob.Find<BeFolderChooser>(page).Single().Folder.Value = newStorage;
    ProfilerIdeJob.Find<BeSpinner>(page).First().Value.Value = 3;
    ProfilerIdeJob.Find<BeSpinner>(page).Last().Value.Value = 2;
    ProfilerIdeJob.Find<BeCheckbox>(page).Last().Property.Value = true;

    Assert.NotEqual(newStorage, ide.Settings.SnapshotsStoragePath.Value.FullPath);
    // Before OK, the date threshold still holds its starting value of 7.
    Assert.Equal(7, ide.Settings.CleanupByDateThreshold.Value);

    Assert.True(page.OnOk());
    Assert.Equal(newStorage, ide.Settings.SnapshotsStoragePath.Value.FullPath);
    Assert.Equal(3, ide.Settings.CleanupByDateThreshold.Value);
    Assert.Equal(2, ide.Settings.CleanupBySizeThreshold.Value);
    Assert.True(ide.Settings.IsAutoCleanupBySizeEnabled.Value);
  }

  [Fact]
  public void StorageFolderMustHaveAnExistingParent()
  {
    using var ide = new ProfilerIde();
    var page = ProfilerIdeJob.OpenGeneralOptionsPage(ide.Shell);
    var chooser = ProfilerIdeJob.Find<BeFolderChooser>(page).Single();

    // The parent folder "missing" does not exist, so validation fails.
    chooser.Folder.Value = Path.Combine(ide.Storage.FullPath, "missing", "snapshots");
    Assert.Equal(ValidationStates.Error, chooser.Validate().State);
    // Here the parent is the storage folder, which exists, so validation passes even though
    // "snapshots" itself has not been created.
    chooser.Folder.Value = Path.Combine(ide.Storage.FullPath, "snapshots");
    Assert.Equal(ValidationStates.Correct, chooser.Validate().State);

  }
}
