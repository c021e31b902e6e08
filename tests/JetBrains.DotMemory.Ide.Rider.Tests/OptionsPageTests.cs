/*
 * Builds the dotMemory general options page over an in-memory settings store and checks that a
 * checkbox edit stays pending until OK. The snapshots provider and DotMemorySettings share one
 * factory, store and host info. The page edits through an OptionsSettingsSmartContext over that
 * same store, so OnOk is the step that moves the edit into the settings the rest of the code
 * reads.
 */
using System.Linq;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.Util.Shell;
using JetBrains.DotMemory.Ide.Rider.Options;
using JetBrains.dotMemory.Resources;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.Tests;

public class OptionsPageTests
{
  /// <summary>
  /// A location type with no members, needed only by the snapshots provider's constructor.
  /// </summary>
  private sealed class SettingsLocation : IAnyProductSettingsLocation;

  /// <summary>
  /// Answers every browse request as cancelled, so the page never gets a path.
  /// </summary>
  private sealed class NoDialogs : ICommonFileDialogs
  {
    public FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null) => null;
  }

  [Fact]
  public void OptionsReachTheSettingsOnlyOnOk()
  {
    var lifetime = new LifetimeDefinition().Lifetime;
    var hostInfo = new HostInfo("dotMemory", "Tests", 0, false);
    var factory = new SettingsFactory();
    var store = new SettingsStore();
    var snapshots = new DotMemoryRiderSnapshotsSettingsProvider(lifetime, new DotMemoryRiderProfilerProductSettings(lifetime, factory, hostInfo),
      hostInfo, factory, new JetBrains.Application.Threading.Threading(), new SettingsLocation());
    var settings = new DotMemorySettings(lifetime, hostInfo, factory, store, snapshots);
    var page = new DotMemoryRiderGeneralOptionsPage(lifetime, new OptionsPageContext(), new OptionsSettingsSmartContext(store), new IconHostBase(),
      new NoDialogs(), settings, snapshots);
    // Finds the GPU switch by its resource label text. Single throws if zero or several checkboxes
    // carry that label.
    var gpu = page.Controls.Select(c => c.Control).OfType<BeCheckbox>().Single(c => c.Text == TextResources.Options_BackendGpuSwitch_Label);

    gpu.Property.Value = true;
    // Ticking the checkbox alone leaves the setting false.
    Assert.False(settings.UseGpuRenderer.Value);

    // OnOk returns true and commits the pending edit.
    Assert.True(page.OnOk());
    Assert.True(settings.UseGpuRenderer.Value);
  }
}
