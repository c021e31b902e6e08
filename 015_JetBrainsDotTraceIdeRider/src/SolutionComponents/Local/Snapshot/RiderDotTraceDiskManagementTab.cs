/*
 * Shows the temporary profiling snapshots from a recent-snapshots collection as a sortable tree
 * grid, with option links above it. Add and remove events from the collection are turned into
 * SnapshotNode rows in a lifetime-bound list, and the grid is built from that list. The grid's
 * data rules pass the snapshots behind the given nodes to snapshot actions, such as its context
 * menu and open action. The finished layout is exposed through Data, which the constructor sets as
 * its last step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.Common.Util.Units;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.Ide.Rider.Actions;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Application.Threading;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  public class RiderDotTraceDiskManagementTab
  {

    /// <summary>
    /// Root vertical grid holding the links, the header and the snapshot grid; it is set only after
    /// the whole layout is built.
    /// </summary>
    public BeControl Data { get; }
    /// <summary>
    /// Culture captured once, when the tab is built; every size cell formats with it.
    /// </summary>
    private readonly CultureInfo myCulture = CultureInfo.CurrentCulture;

    public RiderDotTraceDiskManagementTab(Lifetime lifetime, IShellLocks locks,
      IRecentSnapshotsCollection snapshotsCollection, ActionGroupHost actionHost, IActionDefs actionDefs,
      BeControlsDataRuleProvider rootDataRuleProvider, IOptionsDialogViewOwner optionsUtils)
    {
      // Row source for the grid; its content follows the collection's add and remove events for as
      // long as the lifetime lasts.
      var snapshots = new ListEvents<SnapshotNode>(lifetime, "TempSnapshotsListEvents");

      snapshotsCollection.ForceInitializeAsync();
      snapshotsCollection.Snapshots.AddRemove.Advise(lifetime, args =>
      {
        var recentSnapshot = args.Value;
        switch (args.Action)
        {
          case AddRemove.Add:
            // Temporariness is checked only when a snapshot is added, so a snapshot that becomes
            // temporary later gets no row.
            if (recentSnapshot.IsTemporary.Value)
              snapshots.Add(new SnapshotNode(recentSnapshot));
            break;
          case AddRemove.Remove:
            // Removal matches by Id and ignores the temporary flag; RemoveAll on an unknown Id
            // simply removes nothing.
            snapshots.RemoveAll(n => n.Id == recentSnapshot.Id);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      });

      // The five columns, the five comparers and the five cells built in GetBeList line up by
      // position, so one column changes all three. The initial SortKey(0, Desc) sorts by last
      // opened date, newest first. Grid updates go through a grouping event with a 100 ms window.
      var treeConfiguration = new TreeConfiguration(
          new[]
          {
            (UIResources.DiskManagement_LastOpened_Column, new BeUnitSize(BeSizingType.Fit, 1), BeAlignment.Left),
            (UIResources.DiskManagement_Snapshot_Column, new BeUnitSize(BeSizingType.Fill, 1), BeAlignment.Left),
            (UIResources.DiskManagement_ProfilingType_Column, new BeUnitSize(BeSizingType.Fit, 1), BeAlignment.Left),
            (UIResources.DiskManagement_Created_Column, new BeUnitSize(BeSizingType.Fit, 1), BeAlignment.Left),
            (UIResources.DiskManagement_Size_Column, new BeUnitSize(BeSizingType.Fit, 1), BeAlignment.Left)
          }, BeTreeSelection.None, ChildOffsetSize.None, false,
          BeShowBorders.Outside, false)
        .EnableThrottlingAndSorting(lt => locks.GroupingEvents[Rgc.Invariant].CreateEvent(lt, "ArtifactsToUI", 100.Milliseconds()), new []
        {
          Comparer<SnapshotNode>.Create((x,y) => x.LastAccessDate.Value.CompareTo(y.LastAccessDate.Value)),
          Comparer<SnapshotNode>.Create((x, y) => string.Compare(x.Name.Value, y.Name.Value, StringComparison.Ordinal)),
          Comparer<SnapshotNode>.Create((x, y) => string.Compare(x.ProfilingType, y.ProfilingType, StringComparison.Ordinal)),
          Comparer<SnapshotNode>.Create((x, y) => x.CreationDate.CompareTo(y.CreationDate)),
          Comparer<SnapshotNode>.Create((x, y) => x.Size.Value.CompareTo(y.Size.Value))
        }, new SortKey(0, OrderBy.Desc))
        .WithContextMenu(actionHost, actionDefs.GetActionId<RiderDiskManagementContextMenu>(),
          actionDefs.GetActionId<RiderOpenSnapshotFromList>());

      // Name, last access and size are bound through nodeLt and refresh with their snapshot, while
      // profiling type and creation date are fixed when the row is built.
      var treeGrid = snapshots.GetBeList(lifetime, (nodeLt, element, nodeProperties) 
        => new List<BeControl>
      {
        element.LastAccessDate.Select(nodeLt, "LastAccessDateToString", datetime
          => HumanReadableTimePresenter.ConvertUtcToHumanReadableDateAndTime(datetime, true))
          .GetBeLabel(nodeLt).WithMargin(ControlCellMargins()),
        element.Name.GetBeLabel(nodeLt).WithMargin(ControlCellMargins()),
        element.ProfilingType.GetBeLabel().WithMargin(ControlCellMargins()),
        HumanReadableTimePresenter.ConvertUtcToHumanReadableDateAndTime(element.CreationDate, true)
          .GetBeLabel().WithMargin(ControlCellMargins()),
        element.Size.Select(nodeLt, "FileSizeToString", b => 
            FileSizeToStringConverter.Convert(b, myCulture))
          .GetBeLabel(nodeLt).WithMargin(ControlCellMargins())
      }, treeConfiguration);

      // Registered with the root provider so that the context menu and open actions can receive
      // the snapshots behind grid nodes.
      treeGrid.RegisterDataRulesProvider(lifetime, rootDataRuleProvider,
        new DiskManagementDataRules());
      
      var gridAuto = BeControls.GetAutoGrid(GridOrientation.Vertical);
      // Horizontal row for the two link buttons; it goes at the top of the vertical grid.
      var lowestLevelGrid = BeControls.GetAutoGrid(GridOrientation.Horizontal);
      var manageStorageLinkButton = BeControls.GetLinkButton(
        UIResources.DiskManagement_ManageStorage_LinkText,
        lifetime,
        () => {
          // Opens the options dialog on the page with this id.
          optionsUtils.Show(new OptionsDialogParameters() { Page = "DotTraceVsGeneral" });
        });

      lowestLevelGrid.AddElement(manageStorageLinkButton.WithMargin(MarginExt(0, 4, 4, 0)));
      lowestLevelGrid.AddElement(BeControls.GetLinkButton(
        UIResources.DiskManagement_ClearTemporarySnapshots_LinkText, 
        lifetime, () => { }).WithMargin(MarginExt(0, 4, 4, 0)));

      gridAuto.AddElement(lowestLevelGrid);
      gridAuto.AddElement(
        BeControls.GetHeader(UIResources.DiskManagement_StorageContents_HeaderText).WithMargin(MarginExt(4, 0, 0, 0)));
      // Fill lets the snapshot grid take the height left after the links and the header.
      gridAuto.AddElement(treeGrid, BeSizingType.Fill);

      Data = gridAuto;
    }

    /// <summary>
    /// Builds a margin from four pixel values in the order left, top, right, bottom.
    /// </summary>
    private static BeMargin MarginExt(int left, int top, int right, int bottom) =>
      new BeMargin(new BeMarginItem(BeMarginType.Pixels, left), new BeMarginItem(BeMarginType.Pixels, top),
        new BeMarginItem(BeMarginType.Pixels, right), new BeMarginItem(BeMarginType.Pixels, bottom));	
    
    /// <summary>
    /// Margin for every grid cell: 4 px on the left and right, 2 px on the top and bottom.
    /// </summary>
    private static BeMargin ControlCellMargins() => MarginExt(4, 2, 4, 2);
  

    /// <summary>
    /// Turns the given nodes into one data rule that lists their snapshots.
    /// </summary>
    private class DiskManagementDataRules : BeTreeGridDataRuleProvider<SnapshotNode>
    {
      public override IEnumerable<IDataRule> GetDataRules(IEnumerable<SnapshotNode> nodes)
      {
        var nodesList = nodes.AsList();
        // A null or empty node list yields no rule at all.
        if(nodesList.IsNullOrEmpty())
          yield break;
        
        // Nodes without a snapshot are skipped; the cast then matches the list to the type
        // expected by RecentSnapshots.
        var snapshots = nodesList.SelectNotNull(node => node.RecentSnapshot);

        yield return DefaultDataRules.CreateDataRule(RecentSnapshotActionBase.RecentSnapshots,
          (IReadOnlyList<IRecentSnapshot>)snapshots.AsList());

      }
    }
    
    /// <summary>
    /// One grid row. Name, LastAccessDate and Size keep the snapshot's live properties, while the
    /// other values are copied once, in the constructor.
    /// </summary>
    private class SnapshotNode
    {
      public ILiveRecentSnapshot RecentSnapshot { get; }

      public string Id { get; }

      public FileSystemPath IndexFilePath { get; }
      public IProperty<string> Name { get; }
      public IProperty<DateTime> LastAccessDate { get; }
      public IProperty<long> Size { get; }
      public string ProfilingType { get; }
      public DateTime CreationDate { get; }

      public SnapshotNode(ILiveRecentSnapshot recentSnapshot)
      {
        RecentSnapshot = recentSnapshot;
        Id = recentSnapshot.Id;
        IndexFilePath = recentSnapshot.IndexFilePath.Value;
        Name = recentSnapshot.Name;
        LastAccessDate = recentSnapshot.LastAccessDate;
        Size = recentSnapshot.Size;
        // When the snapshot reports no profiling type, the row shows the "unknown" resource text
        // instead of null.
        ProfilingType = recentSnapshot.GetProfilingTypeString() ?? UIResources.SnapshotList_UnknownProfilingType;
        CreationDate = recentSnapshot.StartTimeUtc;
      }
    }
  }
}
