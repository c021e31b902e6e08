/*
 * Feeds a Rider snapshots list view from either the solution's sessions or the recent snapshots
 * collection, chosen by a filter toggle that is bound two-way to a solution setting. Each live
 * snapshot becomes a list item. A change to its access date, index file presence, size or
 * temporary flag replaces its item by removing it and adding it again. Adds and removes are
 * batched through a grouping event at 100 ms, and after each flushed batch the view-to-model map
 * is rebuilt for the current sort keys. The id map that item ids come from is also handed to the
 * data rule provider registered under the list's name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Common.Util.DataPipes;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Common.SnapshotManagement;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Ide.Rider.Actions;
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.DotTrace.Ide.Rider.SnapshotsList;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Common.Util.Units;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation; 
using JetBrains.Threading;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class RiderDotTraceSnapshotListProvider
  {
    private readonly IIconHost myIconHost;
    /// <summary>
    /// Holds the live snapshots behind the ids given to list items; written by add and remove, and
    /// shared with the data rule provider.
    /// </summary>
    private readonly IdMap<ILiveRecentSnapshot> myIdMap = new IdMap<ILiveRecentSnapshot>();
    /// <summary>
    /// Serves both as the view's name and as the key for data rule registration, so the two stay
    /// matched.
    /// </summary>
    private const string SnapshotsList = "SnapshotsList";
    /// <summary>
    /// Captured once at construction and used only to format sizes, so a later culture change does
    /// not affect new items.
    /// </summary>
    private readonly CultureInfo myCulture = CultureInfo.CurrentCulture;
    private readonly GroupingEventForCollection<DotTraceSnapshotListItem> myGroupingEventForCollection;

    public RiderDotTraceSnapshotListProvider(Lifetime lifetime, RiderDotTraceHost host, 
      IIdeIntegrationSolutionSettingsProvider integrationSettings, ISolutionSessionsProvider solutionSnapshots,
      IIconHost iconHost, IActionDefs actionDefs,
      SolutionDataRulesProvider solutionDataRulesProvider, IShellLocks locks, IRecentSnapshotsCollection snapshotsCollection)
    {
      myIconHost = iconHost;

      var snapshotsView = new SnapshotsView(SnapshotsList,
        actionDefs.GetActionId<RiderSnapshotListContextMenu>()
        );
      host.RdHost.SnapshotsView.Value = snapshotsView;
      var snapshots = new ListEvents<ILiveRecentSnapshot>("SnapshotsCollection");
      // View gives each toggle value its own lifetime, so the previous bridge is disconnected when
      // the value changes; solution sessions are initialized only when filtering is on.
      snapshotsView.FilterBySolution.View(lifetime, (optionLifetime, isFiltered) =>
      {
        if (isFiltered)
        {
          solutionSnapshots.InitializeSnapshotsIfNeeded();
          snapshots.BridgeInto(solutionSnapshots.Snapshots, optionLifetime);
        }
        else
        {
          snapshots.BridgeInto(snapshotsCollection.Snapshots, optionLifetime);
        }
      });
      integrationSettings.FilterSnapshotsBySolution.BindTwoWayRd(lifetime, snapshotsView.FilterBySolution);
      snapshotsCollection.ForceInitializeAsync();
      // Adds and removes are queued and delivered to the view's items in groups, at most every 100
      // ms.
      myGroupingEventForCollection =
        new GroupingEventForCollection<DotTraceSnapshotListItem>(lifetime, lt => locks.GroupingEvents[Rgc.Invariant].CreateEvent(lt, "ArtifactsToUI", TimeSpan.FromMilliseconds(100)))
        {
          TargetCollection = snapshotsView.Items
        };

      // Each snapshot's node lifetime ends when it leaves the bridged collection or the bridge
      // switches source, which removes its item.
      snapshots.View(lifetime, (nodeLifetime, snapshot) =>
      {
        OnArtefactAdd(snapshot);
        // The IsAlive guard drops changes that arrive after termination has already removed the
        // item. Remove comes before add because the removal matches by snapshot Id, which the
        // rebuilt item also carries.
        snapshot.LastAccessDate.Change.Advise_NoAcknowledgement(nodeLifetime, () =>
        {
          if (!nodeLifetime.IsAlive)
            return;

          OnArtefactRemove(snapshot);
          OnArtefactAdd(snapshot);
        });

        snapshot.IsIndexFileExists.Change.Advise_NoAcknowledgement(nodeLifetime, () =>
        {
          if (!nodeLifetime.IsAlive)
            return;

          OnArtefactRemove(snapshot);
          OnArtefactAdd(snapshot);
        });

        snapshot.Size.Change.Advise_NoAcknowledgement(nodeLifetime, () =>
        {
          if (!nodeLifetime.IsAlive)
            return;

          OnArtefactRemove(snapshot);
          OnArtefactAdd(snapshot);
        });

        snapshot.IsTemporary.Change.Advise_NoAcknowledgement(nodeLifetime, () =>
        {
          if (!nodeLifetime.IsAlive)
            return;

          OnArtefactRemove(snapshot);
          OnArtefactAdd(snapshot);
        });
        
        nodeLifetime.OnTermination(() => OnArtefactRemove(snapshot));
      });

      // Default order is newest first by date.
      snapshotsView.SortKeys.Value = new[] {new SortKey(SortKey.Column.Date, OrderBy.Desc)};

      // One comparer per listed item field, handed together with the pre-comparer to
      // BuildViewToModelMap, which turns the sort keys into a view-to-model map.
      var comparers = new[]
      {
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => x.IsTemporary.CompareTo(y.IsTemporary)),
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => x.Date.CompareTo(y.Date)),
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => string.Compare(x.Application, y.Application, StringComparison.Ordinal)),
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => string.Compare(x.SnapshotType, y.SnapshotType, StringComparison.Ordinal)),
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => x.Size.CompareTo(y.Size)),
        Comparer<DotTraceSnapshotListItem>.Create((x, y) => x.FileDoesNotExist.CompareTo(y.FileDoesNotExist))
      };
      var preComparer = Comparer<DotTraceSnapshotListItem>.Create((x, y) => x.FileDoesNotExist.CompareTo(y.FileDoesNotExist));

      // The map is rebuilt at three points: once now, after every outgoing batch, and whenever the
      // sort keys change.
      Action<SortKey[]> updateDisplayedSnapshotList = sortKeys => { snapshotsView.ViewToModelMap.Value = myGroupingEventForCollection.TargetCollection.BuildViewToModelMap(sortKeys, comparers, preComparer); };
      updateDisplayedSnapshotList(snapshotsView.SortKeys.Value);
      myGroupingEventForCollection.AfterOutgoingEvent = ()=> updateDisplayedSnapshotList(snapshotsView.SortKeys.Value);
      snapshotsView.SortKeys.Advise(lifetime, updateDisplayedSnapshotList);
      
      // Receives the same id map that list items are built from.
      var dataRulesProvider = new SnapshotsListDataRuleProvider(myIdMap);
      solutionDataRulesProvider.RegisterDataRuleProvider(lifetime, SnapshotsList, strings => dataRulesProvider.GetDataRules(strings));
    }

    private void OnArtefactAdd(ILiveRecentSnapshot obj)
    {
      // The returned id becomes the item's view id, alongside the snapshot's own Id.
      string id = myIdMap.AddAndGenerateId(obj);
      DotTraceSnapshotListItem item = BuildItem(id, obj);
      myGroupingEventForCollection.EnqueueAdd(item);
    }

    private void OnArtefactRemove(ILiveRecentSnapshot obj)
    {
      // Drops this snapshot from the id map before its items are queued for removal.
      myIdMap.RemoveByNode(obj);
      //Id's usually same for Artefacts, so using retainWhere instead Remove
      myGroupingEventForCollection.EnqueueRemoveAll(item => obj.Id == item.RecentSnapshotId);
    }

    private DotTraceSnapshotListItem BuildItem(string id, ILiveRecentSnapshot artefact)
    {
      // Missing values fall back so that an item can still be built: an empty path,
      // DateTime.MinValue for the date and 0 for the size.
      var indexFullName = artefact.IndexFilePath?.Value?.FullPath ?? string.Empty;
      var lastChangeTime = artefact.LastAccessDate?.Value ?? DateTime.MinValue;
      var lastChangeTimeStr = HumanReadableTimePresenter.ConvertUtcToHumanReadableDateAndTime(lastChangeTime, true);
      var snapshotType = artefact.GetProfilingTypeString();
      var name = artefact.Name?.Value ?? string.Empty;
      var resultSizeProperty = artefact.Size?.Value ?? 0;
      
      var resultSize = FileSizeToStringConverter.Convert(resultSizeProperty, myCulture);

      var icon = BuildIcon(artefact);

      // A snapshot with no profiling type string is shown with the localized unknown label.
      if (snapshotType == null)
        snapshotType = UIResources.SnapshotList_UnknownProfilingType;

      // The last argument is the negation of IsIndexFileExists, so true means the index file is
      // missing.
      return new DotTraceSnapshotListItem(id, 
                                          artefact.Id,
                                          lastChangeTime,
                                          lastChangeTimeStr, 
                                          indexFullName,
                                          icon, 
                                          name, 
                                          snapshotType, 
                                          resultSizeProperty, 
                                          resultSize,
                                          artefact.IsTemporary.Value, 
                                          !artefact.IsIndexFileExists.Value);
    }

    /// <summary>
    /// Converts the snapshot's small application-type icon into the icon model sent to the view.
    /// </summary>
    private IconModel BuildIcon(ILiveRecentSnapshot snapshot)
    {
      return myIconHost.Transform(snapshot.GetSmallAppTypeIcon());
    }
  }
}
