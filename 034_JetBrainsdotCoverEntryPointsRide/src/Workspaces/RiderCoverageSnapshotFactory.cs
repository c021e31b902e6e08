/*
 * Builds the Rd snapshot model that the Rider frontend talks to, and wires each part of it to
 * components resolved from a per-snapshot container. CreateRiderSnapshot makes one BindContext
 * holding the snapshot lifetime, shell locks, container and logger, and hands it to one binding
 * method per area: coverage tree, configuration flags, manual filter, target framework filter,
 * search and statistics. Backend events are pushed into the Rd model, and Rd signals and calls
 * drive the backend components, with subscriptions tied to the snapshot lifetime. Backend-side
 * changes to the framework filter are written to the Rd model through tasks scheduled on the main
 * guard rather than inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Application.UI.BindableLinq.DataFlow;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.PresentationState.Model.Interface;
using JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageTree;
using JetBrains.dotCover.EntryPoints.Rider.Backend.RdModel;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Shared.Util;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Workspaces
{
  [SolutionComponent]
  internal class RiderCoverageSnapshotFactory
  {
    private readonly IShellLocks myShellLocks;
    private readonly IDotCoverStatistics myStatistics;
    private readonly ILogger myLogger;

    public RiderCoverageSnapshotFactory(IShellLocks shellLocks, IDotCoverStatistics statistics, ILogger logger)
    {
      myShellLocks = shellLocks;
      myStatistics = statistics;
      myLogger = logger;
    }

    /// <summary>
    /// Returns a fresh model on each call; the Advise subscriptions, binders and scheduled updates
    /// it sets up live until snapshotLifetime terminates, so the caller must end that lifetime when
    /// the container is no longer valid.
    /// </summary>
    public RdDotCoverSnapshot CreateRiderSnapshot(Lifetime snapshotLifetime,
                                                  IReadOnlySimpleContainer snapshotContainer)
    {
      var riderSnapshot = new RdDotCoverSnapshot();
      var bindContext = new BindContext(snapshotLifetime, myShellLocks, snapshotContainer, myLogger);
      BindRiderCoverageTreeToContainer(bindContext, riderSnapshot.CoverageTree);
      BindRiderConfigurationToContainer(bindContext, riderSnapshot.Configuration);
      BindRiderCoverageManualFilterToContainer(bindContext, riderSnapshot.ManualFilter);
      BindRiderCoverageTreeTargetFrameworkFilterToContainer(bindContext, riderSnapshot.TargetFrameworkFilter);
      BindRiderCoverageTreeSearchToContainer(bindContext, riderSnapshot.Search);
      BindStatisticToContainer(bindContext, riderSnapshot, myStatistics);
      return riderSnapshot;
    }

    /// <summary>
    /// Backend change events become frontend notifications, while tree content is pulled on demand
    /// through the Rd call handlers; node ids arrive as raw values and are wrapped in
    /// CoverageNodeId before reaching the backend.
    /// </summary>
    private static void BindRiderCoverageTreeToContainer(BindContext context, RdDotCoverCoverageTreeViewModel riderCoverageTree)
    {
      var componentResolver = context.GetComponent<ICoverageTreeViewModel>();
      componentResolver.CoverageTreeStructureChanged.Advise(context.Lifetime, _ => riderCoverageTree.TreeStructureChanged());
      componentResolver.CoverageDetailsChanged.Advise(context.Lifetime, _ => riderCoverageTree.TreeDataChanged());
      // Null selections are skipped; for a selection of ids 3 and 7 the frontend receives the list
      // [3, 7] plus the flag true, passed through unchanged.
      componentResolver.SelectedNodes.ForEachValue_NotNull(context.Lifetime, (_, ids) =>
      {
        var riderSelectArgs = new RdDotCoverCoverageTreeSelectArgs(ids.Select(static x => x.Value).ToList(), true);
        riderCoverageTree.Select(riderSelectArgs);
      });

      // These are call handlers rather than lifetime-bound subscriptions, so the frontend can
      // fetch the root and expand children lazily, one request per node.
      riderCoverageTree.GetRoot.Set((_, _) => componentResolver.GetRoot());
      riderCoverageTree.HasChildren.Set((_, nodeId) => componentResolver.HasChildren(new CoverageNodeId(nodeId)));
      riderCoverageTree.GetChildren.Set((_, nodeId) => componentResolver.GetChildren(new CoverageNodeId(nodeId)));
      riderCoverageTree.Navigate.Advise(context.Lifetime, nodeId => componentResolver.Navigate(new CoverageNodeId(nodeId)));

      // The backend wait is given the lifetime lt that comes with the Rd call and its task is
      // converted to an RdTask, so the frontend can await the backend finishing its asynchronous
      // tree update.
      riderCoverageTree.WaitForAsyncUpdateFinished.Set((lt, _) => componentResolver.WaitForAsyncUpdateFinished(lt).ToRdTask());
    }

    private static void BindRiderConfigurationToContainer(BindContext context,
                                                          RdDotCoverSnapshotConfigurationViewModel riderConfiguration)
    {
      // One binder serves both configuration flags; the names passed to it are labels built from
      // nameof so the bindings can be told apart.
      var binder = context.CreateBinder(nameof(RiderCoverageSnapshotFactory) + ".ConfigurationBinder");

      var snapshotHighlightingState = context.GetComponent<ISnapshotHighlightingState>();
      binder.Bind(snapshotHighlightingState.HighlightingEnabled, riderConfiguration.HighlightingEnabled, nameof(RiderCoverageSnapshotFactory) + "." + nameof(riderConfiguration.HighlightingEnabled));

      var snapshotPresentationState = context.GetComponent<ISnapshotPresentationState>();
      binder.Bind(snapshotPresentationState.FlattenNamespaces, riderConfiguration.FlattenNamespaces, nameof(RiderCoverageSnapshotFactory) + "." + nameof(riderConfiguration.FlattenNamespaces));
    }

    private static void BindRiderCoverageManualFilterToContainer(BindContext context, RdDotCoverManualFilter rdManualFilter)
    {
      var manualFilterFeaturePresenter = context.GetComponent<IManualFilterFeaturePresenter>();
      // CanResetExcludedNodes is recomputed from HasManuallyExcludedNodes on each exclusion
      // change, and a reset request from the frontend goes straight to the presenter, which then
      // raises that change event again.
      manualFilterFeaturePresenter.ExcludedNodesChanged.Advise(context.Lifetime, _ => rdManualFilter.CanResetExcludedNodes.SetValue(manualFilterFeaturePresenter.HasManuallyExcludedNodes));
      rdManualFilter.ResetExcludedNodes.Advise(context.Lifetime, _ => manualFilterFeaturePresenter.ResetManuallyExcludedNodes());
    }

    private static void BindRiderCoverageTreeTargetFrameworkFilterToContainer(BindContext context, RdDotCoverTargetFrameworkFilter rdFrameworkFilter)
    {
      var frameworkFilterViewModel = context.GetComponent<ITargetFrameworkFilterFeaturePresenter>();

      // Advise_HasNew reacts only to changes carrying a new value; each write to the Rd property
      // is queued through StartUpdateRdModelTask instead of being done on the thread that raised
      // the change.
      frameworkFilterViewModel.Text.Change.Advise_HasNew(context.Lifetime, args => context.StartUpdateRdModelTask(() => rdFrameworkFilter.Text.Set(args.New)));
      frameworkFilterViewModel.Description.Change.Advise_HasNew(context.Lifetime, args => context.StartUpdateRdModelTask(() => rdFrameworkFilter.Description.Set(args.New)));
      frameworkFilterViewModel.Visible.Change.Advise_HasNew(context.Lifetime, args => context.StartUpdateRdModelTask(() => rdFrameworkFilter.Visible.Set(args.New)));

      // Each signal from AllItems or SelectedItems republishes the whole list to the Rd model
      // rather than sending a delta.
      frameworkFilterViewModel.AllItems.ToSignal(context.Lifetime).Advise(context.Lifetime, frameworks => context.StartUpdateRdModelTask(() => UpdateAllFrameworks(frameworks)));
      frameworkFilterViewModel.SelectedItems.ToSignal(context.Lifetime).Advise(context.Lifetime, frameworks => context.StartUpdateRdModelTask(() => UpdateSelectedFrameworks(frameworks)));

      // All frameworks are sorted by Id so the frontend gets a stable order, while the selected
      // list keeps the order of the backend collection.
      void UpdateAllFrameworks(IEnumerable<TargetFrameworkId> frameworks) =>
        rdFrameworkFilter.AllTargetFrameworks
                         .Set(frameworks.ToRd()
                                        .OrderBy(x => x.Id)
                                        .ToList());

      void UpdateSelectedFrameworks(IEnumerable<TargetFrameworkId> frameworks) =>
        rdFrameworkFilter.SelectedTargetFrameworks
                         .Set(frameworks.ToRd()
                                        .ToList());

      // Frontend select and unselect are converted back with FromRd and change SelectedItems
      // itself, which fires the SelectedItems signal above and republishes the selected list.
      rdFrameworkFilter.Select.Advise(context.Lifetime, rdFramework => frameworkFilterViewModel.SelectedItems.Add(rdFramework.FromRd()));
      rdFrameworkFilter.Unselect.Advise(context.Lifetime, rdFramework => frameworkFilterViewModel.SelectedItems.Remove(rdFramework.FromRd()));

      // Seeds both Rd lists from the current backend values directly, without a scheduled task, so
      // the model already holds them when the snapshot is returned.
      UpdateAllFrameworks(frameworkFilterViewModel.AllItems);
      UpdateSelectedFrameworks(frameworkFilterViewModel.SelectedItems);
    }

    private static void BindRiderCoverageTreeSearchToContainer(BindContext context,
                                                               RdDotCoverCoverageTreeSearch rdTreeSearch)
    {
      var coverageTreeSearchViewModel = context.GetComponent<ICoverageTreeSearchViewModel>();
      // Search runs in both directions: the query flows from the frontend to the backend,
      // completion is reported back, and the in-progress flag is linked through its own binder.
      coverageTreeSearchViewModel.SearchIsFinished
                                 .Advise(context.Lifetime, _ => rdTreeSearch.SearchIsFinished());

      rdTreeSearch.SearchQuery.Advise(context.Lifetime, searchQuery => coverageTreeSearchViewModel.SearchQuery.SetValue(searchQuery));

      var binder = context.CreateBinder(nameof(RiderCoverageSnapshotFactory) + ".SearchBinder");
      binder.Bind(coverageTreeSearchViewModel.SearchInProgress, rdTreeSearch.InProgress,
        nameof(RiderCoverageSnapshotFactory) + ".SearchInProgress");
    }

    private static void BindStatisticToContainer(BindContext context, RdDotCoverSnapshot snapshot, IDotCoverStatistics statistics)
    {
      // Every tree action fired from the frontend records engagement with the TreeSnapshot
      // feature; the event payload is ignored.
      snapshot.CoverageTreeActionFired.Advise(context.Lifetime, _ => statistics.DotCoverEngaged(StatsFeature.TreeSnapshot));
    }

    /// <summary>
    /// Bundles the shared dependencies so every binding method takes one argument and uses the same
    /// snapshot lifetime.
    /// </summary>
    private class BindContext
    {
      private readonly IReadOnlySimpleContainer myComponentResolver;

      public BindContext(Lifetime lifetime, IShellLocks shellLocks, IReadOnlySimpleContainer snapshotContainer, ILogger logger)
      {
        myComponentResolver = snapshotContainer;
        Lifetime = lifetime;
        ShellLocks = shellLocks;
        Logger = logger;
      }

      public T GetComponent<T>() where T : class => myComponentResolver.GetComponent<T>();

      public Lifetime Lifetime { get; }

      public IShellLocks ShellLocks { get; }

      public ILogger Logger { get; }

      /// <summary>
      /// Each binder gets the snapshot lifetime, so its bindings end together with the snapshot.
      /// </summary>
      public RdFreeThreadedBinder CreateBinder(string title) => new RdFreeThreadedBinder(Lifetime, ShellLocks, title);

      /// <summary>
      /// The action is queued with the main guard scheduling, so the caller returns before the Rd
      /// model is updated.
      /// </summary>
      public void StartUpdateRdModelTask(Action action) => ShellLocks.Tasks.StartNew(Lifetime, Scheduling.MainGuard, action);
    }
  }
}
