/*
 * Backs Rider's coverage tree. It pairs node structure from the tree structure provider with
 * coverage figures from the details provider to build RdDotCoverCoverageNode objects, and filters
 * children through the quick-search presenter. Changes to the search query are debounced by a
 * grouping event whose wait grows with the estimated node count, and the search then runs on the
 * main thread. A counter keeps SearchInProgress true while any search is still running. When the
 * tree structure changes, the current search runs again before listeners are told, and a selection
 * request publishes the node together with its parents through SelectedNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Application.UI.Utils;
using JetBrains.Common.Util.Tasks;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Shared.Tasks;
using JetBrains.dotCover.Workspace.Contract.CoverageAnalysis;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.RdBackend.Common.Features.Services;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using NodeInfo = JetBrains.dotCover.Workspace.Contract.CoverageTree.NodeInfo;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageTree
{
  [SnapshotPresentationComponent(Instantiation.DemandAnyThreadSafe)]
  internal class CoverageTreeViewModel : ICoverageTreeViewModel, ICoverageTreeSearchViewModel
  {
    /// <summary>
    /// Ids of nodes shown because a parent matched the search or was itself accepted this way.
    /// GetChildren fills it, and it is cleared after each search that completes, so acceptances
    /// from an earlier query do not carry over.
    /// </summary>
    [NotNull] private readonly ChunkHashSet<CoverageNodeId> myChildrenAcceptedByParentSet;
    [NotNull] private readonly ICoverageDetailsProvider myCoverageDetailsProvider;
    [NotNull] private readonly ICoverageNodeIconProvider myCoverageNodeIconProvider;
    [NotNull] private readonly ICoverageTreeNavigationService myCoverageTreeNavigationService;
    [NotNull] private readonly ICoverageTreeQuickSearchPresenter myCoverageTreeQuickSearchPresenter;
    [NotNull] private readonly IconHost myIconHost;
    [NotNull] private readonly Lifetime myLifetime;
    [NotNull] private readonly IShellLocks myShellLocks;
    [NotNull] private readonly IDotCoverStatistics myStatistics;
    [NotNull] private readonly ICoverageTreeStructureProvider myTreeStructureProvider;
    /// <summary>
    /// Counts searches started but not yet finished, changed only in main-thread callbacks. If two
    /// searches overlap, the count goes 1, 2, then back to 1, and SearchInProgress stays true until
    /// it reaches 0.
    /// </summary>
    private int mySearchInProgressCounter;

    public CoverageTreeViewModel(
      Lifetime lifetime,
      [NotNull] ICoverageTreeStructureProvider treeStructureProvider,
      [NotNull] ICoverageDetailsProvider coverageDetailsProvider,
      [NotNull] ICoverageNodesSelector coverageNodesSelector,
      [NotNull] ICoverageTreeQuickSearchPresenter coverageTreeQuickSearchPresenter,
      [NotNull] ICoverageTreeNavigationService coverageTreeNavigationService,
      [NotNull] ICoverageNodeIconProvider coverageNodeIconProvider,
      [NotNull] IconHost iconHost,
      [NotNull] IShellLocks shellLocks,
      [NotNull] IDotCoverStatistics statistics)
    {
      myLifetime = lifetime;
      myTreeStructureProvider = treeStructureProvider;
      myCoverageDetailsProvider = coverageDetailsProvider;
      myCoverageTreeQuickSearchPresenter = coverageTreeQuickSearchPresenter;
      myCoverageTreeNavigationService = coverageTreeNavigationService;
      myCoverageNodeIconProvider = coverageNodeIconProvider;
      myIconHost = iconHost;
      myShellLocks = shellLocks;
      myStatistics = statistics;

      SelectedNodes =
        new Property<IEnumerable<CoverageNodeId>>("RiderCoverageTreeViewModel::SelectedNodes");
      // Each selection request ends the lifetime given to the previous one. The parent lookup of
      // an older, still pending request is therefore bound to an ended lifetime.
      var selectionLifetimes = new SequentialLifetimes(lifetime);
      coverageNodesSelector.SelectCoverageNodeRequested.Advise(lifetime, id => { SelectNode(selectionLifetimes.Next(), id); });

      CoverageTreeStructureChanged =
        new SimpleSignal("RiderCoverageTreeViewModel::CoverageTreeStructureChanged");
      CoverageDetailsChanged = new SimpleSignal("RiderCoverageTreeViewModel::CoverageDetailsChanged");
      treeStructureProvider.StructureChanged.Advise(lifetime, OnCoverageTreeStructureChanged);
      // Detail changes are forwarded unchanged, while structure changes go through
      // OnCoverageTreeStructureChanged so the search can be refreshed first.
      coverageDetailsProvider.DetailsChanged.FlowInto(lifetime, CoverageDetailsChanged);

      myChildrenAcceptedByParentSet = new ChunkHashSet<CoverageNodeId>();
      // Groups repeated FireIncoming calls so that OnSearchQueryUpdated runs once per burst of
      // query edits, after the current WaitTime.
      var searchQueryGroupingEvent = new FreeThreadedGroupingEvent(lifetime, shellLocks.Tasks);
      searchQueryGroupingEvent.Outgoing.Advise(lifetime, OnSearchQueryUpdated);
      SearchIsFinished = new Signal<bool>("RiderCoverageTreeSearchViewModel::SearchIsFinished");
      SearchInProgress = new Property<bool>("RiderCoverageTreeSearchViewModel::SearchInProgress");
      SearchQuery = new Property<string>("RiderCoverageTreeSearchViewModel::SearchQuery");
      var searchQueryLifetimes = new SequentialLifetimes(lifetime);
      // Every edit first asks for the estimated node count to set the debounce wait, and only then
      // fires the grouping event. A newer edit ends the lifetime of the previous estimate request.
      SearchQuery.Change.Advise(lifetime, () => { GetSearchWaitTime(searchQueryLifetimes.Next()).OnSuccess(time => { 
        searchQueryGroupingEvent.WaitTime = time;
        searchQueryGroupingEvent.FireIncoming();});
      });
    }

    public IProperty<string> SearchQuery { get; }

    public IProperty<bool> SearchInProgress { get; }

    public ISignal<bool> SearchIsFinished { get; }

    /// <summary>
    /// Structure and details are fetched concurrently, so reading Result after WhenAll does not
    /// block.
    /// </summary>
    public async Task<RdDotCoverCoverageNode> GetRoot()
    {
      var getRootInfoTask = myTreeStructureProvider.GetRootNodeInfo();
      var getRootDetailsTask = myCoverageDetailsProvider.GetRootDetails();

      await Task.WhenAll(getRootInfoTask, getRootDetailsTask);

      return CreateRiderCoverageNode(getRootInfoTask.Result, getRootDetailsTask.Result);
    }

    public async Task<bool> HasChildren(CoverageNodeId nodeId)
    {
      // A node that the search filters out, with no matching descendants and not matched or
      // accepted itself, reports false without fetching its info; the others ask the structure
      // provider, so a matched subtree still expands. A missing node info gives false.
      if (!NodeIsAcceptedBySearchRequest(nodeId))
        return false;

      var nodeInfo = await myTreeStructureProvider.GetNodeInfo(nodeId);
      return nodeInfo?.HasChildren ?? false;
    }

    public async Task<List<RdDotCoverCoverageNode>> GetChildren(CoverageNodeId nodeId)
    {
      var getNodeInfosTask = myTreeStructureProvider.GetChildInfos(nodeId);
      var getChildDetailsTask = myCoverageDetailsProvider.GetChildDetails(nodeId);
      await Task.WhenAll(getNodeInfosTask, getChildDetailsTask);

      var childrenNodeInfo = getNodeInfosTask.Result;
      var childrenCoverageDetails = getChildDetailsTask.Result;
      // Infos and details are paired by index, so if their lengths differ the method returns no
      // children at all rather than mismatched pairs.
      if (childrenNodeInfo.Length != childrenCoverageDetails.Length)
        return new List<RdDotCoverCoverageNode>();

      // When the parent matches or was accepted, all of its children become accepted too. A
      // matching node therefore expands to its whole subtree unfiltered: if a namespace matches,
      // its classes are added here, and their members are added when those classes are expanded.
      if (myChildrenAcceptedByParentSet.Contains(nodeId) ||
          myCoverageTreeQuickSearchPresenter.NodeMatchesQuickSearch(nodeId))
      {
        myChildrenAcceptedByParentSet.AddRange(childrenNodeInfo.Select(ni => ni.Id));
      }

      var result = new List<RdDotCoverCoverageNode>(childrenNodeInfo.Length);
      for (int i = 0; i < childrenNodeInfo.Length; i++)
      {
        // Filtered-out children are dropped, but the index i still pairs each kept info with its
        // own details.
        if (NodeIsAcceptedBySearchRequest(childrenNodeInfo[i].Id))
          result.Add(CreateRiderCoverageNode(childrenNodeInfo[i], childrenCoverageDetails[i]));
      }

      return result;
    }

    public ISimpleSignal CoverageTreeStructureChanged { get; }

    public ISimpleSignal CoverageDetailsChanged { get; }

    /// <summary>
    /// Statistics are recorded before navigation starts. The popup context is fixed to the main
    /// window, and the navigation task is not awaited.
    /// </summary>
    public void Navigate(CoverageNodeId nodeId)
    {
      myStatistics.DotCoverEngaged(StatsFeature.Rider);
      myStatistics.NavigationPerformed(StatsNavigationType.ResultsTable);
      var popUpWindowContextSource =
        new PopupWindowContextSource(_ => RiderMainWindowCenteredPopupWindowContextStub.Instance);
      myCoverageTreeNavigationService.TryLocateCoverageNodeInCodeAsync(nodeId, popUpWindowContextSource);
    }

    public IProperty<IEnumerable<CoverageNodeId>> SelectedNodes { get; }

    public Task WaitForAsyncUpdateFinished(Lifetime lifetime)
    {
      return myTreeStructureProvider.WhenCurrentModificationFinished();
    }

    private RdDotCoverCoverageNode CreateRiderCoverageNode(NodeInfo coverageNodeInfo,
      CoverageDetails coverageDetails)
    {
      // The name becomes empty when either the name or Kind is null. An empty name also means no
      // icon is looked up, so Transform receives null.
      var coverageNodePresentableName = coverageNodeInfo.FullPresentableName != null && coverageNodeInfo.Kind != null
        ? coverageNodeInfo.FullPresentableName
        : string.Empty;
      var iconId = coverageNodePresentableName.IsNullOrEmpty()
        ? null
        : myCoverageNodeIconProvider.GetIcon(coverageNodeInfo.Kind, coverageNodeInfo.Modifier);
      var icon = myIconHost.Transform(iconId);

      // Ranges arrive as start plus count and are sent as start and end. For example, Start 3 with
      // Count 4 becomes 3..7. An empty list is sent as null.
      var highlightingRanges = myCoverageTreeQuickSearchPresenter.GetQuickSearchHighlightings(
          coverageNodeInfo.Id, coverageNodePresentableName)
        .Select(x => new RdDotCoverCoverageNodeHighlightingRange(x.Start, x.Start + x.Count)).ToList();

      // The uncovered count is total minus covered, so 10 statements with 7 covered gives 3.
      // Priority and kind id fall back to 0 when Kind is null.
      return new RdDotCoverCoverageNode(coverageNodeInfo.Id.Value, coverageNodePresentableName, icon,
        coverageDetails.CoveragePercent, coverageDetails.TotalStatements,
        coverageDetails.TotalStatements - coverageDetails.CoveredStatements,
        coverageNodeInfo.Kind?.Priority ?? 0, highlightingRanges.IsNullOrEmpty() ? null : highlightingRanges, coverageNodeInfo.Kind?.Id ?? 0);
    }

    /// <summary>
    /// The wait time depends on the estimated node count. A negative count cancels the task, so the
    /// grouping event is not fired. Below 1000 there is no wait. Above 50000 the wait is capped at
    /// 500 ms. Between those limits the wait is count/100 ms using integer division, for example
    /// 20000 nodes gives 200 ms.
    /// </summary>
    private Task<TimeSpan> GetSearchWaitTime(Lifetime lifetime)
    {
      return myTreeStructureProvider.GetEstimatedNodesCount().ContinueWithExceptionPropagation(nodesCount =>
      {
        if (nodesCount < 0) throw new OperationCanceledException();

        if (nodesCount < 1000) return TimeSpan.Zero;

        // should guarantee to fast response from backend and slow response from shell at the same time
        if (nodesCount > 50000) return TimeSpan.FromMilliseconds(500);

        // waiting enough time to flood backend
        return TimeSpan.FromMilliseconds(nodesCount / 100);
      }, lifetime, myShellLocks.Tasks.Scheduler);
    }


    private void OnSearchQueryUpdated()
    {
      InternalQuickSearch(() => myCoverageTreeQuickSearchPresenter.PrepareQuickSearch(SearchQuery.Value));
    }

    private void OnCoverageTreeStructureChanged()
    {
      // The current query runs again against the new structure before the tree is told to reload,
      // so the reload uses the refreshed match results.
      InternalQuickSearch(() => myCoverageTreeQuickSearchPresenter.RepeatQuickSearch());
      CoverageTreeStructureChanged.Fire();
    }

    private void InternalQuickSearch(Func<Task<bool>> getSearchTask)
    {
      myShellLocks.Tasks.StartNew(myLifetime, Scheduling.MainThreadDispatcher, () =>
        {
          // The counter is incremented on the main thread before the search task is created, and
          // decremented in the continuation below.
          SearchInProgress.Value = ++mySearchInProgressCounter > 0;
          getSearchTask().ContinueWith(t =>
          {
            SearchInProgress.Value = --mySearchInProgressCounter > 0;
            // A faulted or canceled search still lowers the counter but keeps the accepted set and
            // does not fire SearchIsFinished.
            if (t.Status != TaskStatus.RanToCompletion) return;

            myChildrenAcceptedByParentSet.Clear();
            SearchIsFinished.Fire(t.Result);
          }, myLifetime, TaskContinuationOptions.None,
            myShellLocks.Tasks.UnguardedMainThreadScheduler);
        }
      );
    }

    private bool NodeIsAcceptedBySearchRequest(CoverageNodeId nodeId)
    {
      // A node passes when it is accepted through an ancestor, has matching descendants, or
      // matches itself. The cheap set lookup is checked first.
      return myChildrenAcceptedByParentSet.Contains(nodeId)
             || myCoverageTreeQuickSearchPresenter.NodeHasQuickSearchMatchingChildren(nodeId)
             || myCoverageTreeQuickSearchPresenter.NodeMatchesQuickSearch(nodeId);
    }


    private void SelectNode(Lifetime lifetime, CoverageNodeId nodeId)
    {
      myTreeStructureProvider.GetParentIds(nodeId)
        .ContinueWithExceptionPropagation(parents => {
          // The selected node comes first, followed by its parents in the order the provider
          // returns them.
          var list = new List<CoverageNodeId>(parents.Length + 1) { nodeId };
          list.AddRange(parents);
          SelectedNodes.Value = list;
        }, lifetime, myShellLocks.Tasks.GuardedMainThreadScheduler);
    }
  }
}
