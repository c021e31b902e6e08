/*
 * Builds the disk-usage toolbar of the dotTrace tool window. It shows an icon, a header, the space
 * used by temporary snapshot data, a link that deletes temporary snapshots after confirmation, and
 * a link to the general options page. The toolbar is built each time the tool window becomes
 * visible, set on the host model, and cleared when that visibility ends. The size text and the
 * enabled state of the cleanup link follow the temporary-snapshot collection as it changes.
 */
using System;
using System.Globalization;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.Generic;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Units;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Profiler.Resources;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons.CommonThemedIcons;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui.DiskManagement;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class DiskManagementControlFactory
{
  private static readonly ILogger ourLog = Logger.GetLogger<DiskManagementControlFactory>();
  private readonly IDialogHost myDialogHost;
  private readonly IconHostBase myIconHostBase;
  private readonly IRecentSnapshotsCollection myRecentSnapshotsCollection;
  private readonly IOptionsDialogViewOwner myOptionsUtils;

  public DiskManagementControlFactory(Lifetime lifetime, IDialogHost dialogHost, IconHostBase iconHostBase,
    IRecentSnapshotsCollection recentSnapshotsCollection, IOptionsDialogViewOwner optionsUtils,
    DotTraceHostContainerBase hostContainer)
  {
    myDialogHost = dialogHost;
    myIconHostBase = iconHostBase;
    myRecentSnapshotsCollection = recentSnapshotsCollection;
    myOptionsUtils = optionsUtils;

    // The toolbar's bindings live on the visibility lifetime; when the window hides, that lifetime
    // ends and the host's toolbar value is reset to null.
    hostContainer.RdHost.IsToolWindowVisible.View(lifetime, (viewLifetime, isVisible) =>
    {
      if (isVisible)
      {
        viewLifetime.Bracket(() => hostContainer.RdHost.DiskManagementToolbar.Value = BuildControl(viewLifetime),
          () => hostContainer.RdHost.DiskManagementToolbar.Value = null);
      }
    });
  }


  /// <summary>
  /// The Yes button runs ProceedCleanup, and the No button has no action attached; both are bound
  /// to the given lifetime.
  /// </summary>
  private BeDialog BuildCleanupDialog(Lifetime lt)
  {
    var messageBeRichText = new RichText(UIResources.DiskManagement_RemoveAllTemp_Text).GetBeRichText()
      .WithMargin(new BeMargin(1.Pixel(), 1.Pixel(), 1.Pixel(), 1.Pixel()));
    
    return messageBeRichText.InDialog(
      UIResources.DiskManagement_RemoveAllTemp_Title,
      "DiskManagementControlFactory.BuildCleanupDialog")
      .WithCustomButton(
        UIResources.DiskManagement_RemoveAllTemp_Yes,
        lt, ProceedCleanup)
      .WithCustomButton(
        UIResources.DiskManagement_RemoveAllTemp_No,
        lt);
  }

  private void ProceedCleanup()
  {
    // Only snapshots still marked temporary are removed, and they are copied to a list first so
    // the loop does not enumerate the live collection while removing from it.
    var tempSnapshots = myRecentSnapshotsCollection.TempSnapshots
      .Where(sn => sn.IsTemporary.Value).ToList();

    foreach (var snapshot in tempSnapshots)
    {
      myRecentSnapshotsCollection.TryRemoveSnapshot(snapshot, true, false);
    }
  }

  private BeControl BuildControl(Lifetime lifetime)
  {
    ourLog.Verbose("BuildControl");

    var snapshots = myRecentSnapshotsCollection.TempSnapshots.ToDataProvider(lifetime)
      .DeferUpdate(TimeSpan.Zero);

    var haveSnapshots =
      snapshots.Transform(l => !l.IsNullOrEmpty()).ToSink(lifetime);

    // The packed size counts only while a snapshot is temporary, and the unpacked size counts
    // whenever the index file differs from the unpacked one. For example, a temporary 100-byte
    // snapshot unpacked to 300 adds 400, and a kept one adds 300.
    var size = snapshots.Transform(list =>
    {
      long size = 0;
      foreach (var snapshot in list)
      {
        if (snapshot.IsTemporary.Value)
          size += snapshot.Size.Value;

        if (snapshot.IndexFilePath.Value != snapshot.UnpackedIndexFilePath.Value)
          size += snapshot.UnpackedSize.Value;
      }

      return size;
    });


    var grid = BeControls.GetGrid(GridOrientation.Horizontal);

    var fireIcon = DotProfilerThemedIcons.TempStorage.Id;
    var headerText = BeControls.GetRichText(UIResources.DiskManagement_Header);
    var fireBeIcon = BeControls.GetBeIcon(fireIcon, myIconHostBase);
    // A total of zero bytes, including an empty list, shows the empty-size text in place of a
    // formatted size.
    var usedSpaceBeRt = size.Transform(sizeInBytes => new RichText(
        sizeInBytes > 0
          ? FileSizeToStringConverter.Convert(sizeInBytes, CultureInfo.CurrentCulture)
          : UIResources.DiskManagement_EmptySize,
        new TextStyle(JetFontStyles.Bold)))
      .ToProperty(lifetime, "UsedSpace").GetBeRichText(lifetime);

    var cleanupLink = BeControls.GetLinkButton(UIResources.DiskManagement_Cleanup_LinkText, lifetime, () =>
    {
      // The click checks again for snapshots, even though the link's enabled state is bound to the
      // same value below.
      if (haveSnapshots.Value)
        myDialogHost.Show(BuildCleanupDialog);
    });

    haveSnapshots.Provider.BindToRd(lifetime, cleanupLink.Enabled);

    var optionsLink = BeControls.GetLinkButton(UIResources.DiskManagement_Configure_LinkText, lifetime, () =>
    {
      myOptionsUtils.Show(new OptionsDialogParameters { Page = "DotTraceVsGeneral" });
    });

    grid.AddElement(fireBeIcon);
    grid.AddElement(headerText);
    grid.AddElement(usedSpaceBeRt);
    grid.AddElement(cleanupLink);
    grid.AddElement(optionsLink);
    
    var margin = new BeMargin(0.5.Pixel(), 2.Pixel(), 0.5.Pixel(), 4.Pixel());
    return grid.WithMargin(margin);
  }
}
