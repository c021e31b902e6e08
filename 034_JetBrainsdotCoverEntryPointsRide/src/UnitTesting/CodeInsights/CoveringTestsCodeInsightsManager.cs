/*
 * Shows "covering tests" code insights on declarations in visible editors. For each text control
 * that is visible while the active workspace has a snapshot, a per-document updater is created,
 * and it is disposed when that control's visibility lifetime ends. The updater maps PSI
 * declarations to coverage tree nodes, then adds, replaces or removes registered highlighters in
 * the document markup under a read lock, keeping a dictionary from coverage node id to
 * highlighter. A full update runs on creation and whenever that document's declarations change.
 * Coverage changes that name specific nodes only refresh existing highlighters, chained after the
 * current update task. Disposal cancels pending work and removes every highlighter registered
 * under the shared key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.EntryPoints.Legacy.PsiBasedSourceCodeInfo.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.dotCover.Shared.Tasks;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.TextControl;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using JetBrains.Util.DataStructures;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CodeInsights;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
internal class CoveringTestsCodeInsightsManager
{
    public CoveringTestsCodeInsightsManager(
        Lifetime lifetime,
        [NotNull] IActiveWorkspaceTracker activeWorkspaceTracker,
        [NotNull] ITextControlManager textControlManager,
        [NotNull] IDocumentMarkupManager documentMarkupManager,
        [NotNull] IDocumentCoverageMarkupProvider documentCoverageMarkupProvider,
        [NotNull] IPsiDeclarationsInfoCollector psiDeclarationsInfoCollector,
        [NotNull] ICoveringTestsCodeInsightsProvider coveringTestsCodeInsightsProvider,
        [NotNull] IShellLocks shellLocks,
        [NotNull] ILogger logger)
    {
        if (activeWorkspaceTracker == null)
            throw new ArgumentNullException("activeWorkspaceTracker");
        if (textControlManager == null)
            throw new ArgumentNullException("textControlManager");
        if (documentCoverageMarkupProvider == null)
            throw new ArgumentNullException("documentCoverageMarkupProvider");
        if (logger == null)
            throw new ArgumentNullException("logger");

        // The two nested WhenNotNull calls give each workspace and each snapshot container its own
        // lifetime. Replacing or clearing either one ends every lifetime below it, which disposes
        // all updaters created for that snapshot.
        activeWorkspaceTracker.ActiveWorkspace.WhenNotNull(
            lifetime,
            (workspaceLifetime, workspace) => workspace.SnapshotContainer.WhenNotNull(
                workspaceLifetime,
                (snapshotLifetime, snapshotContainer) =>
                {
                    // Registers use of the declarations collector only for as long as the current
                    // snapshot lives.
                    psiDeclarationsInfoCollector.AddUsage(snapshotLifetime);

                    // The mapper is resolved once per snapshot container and shared by every
                    // updater created for that snapshot.
                    var sourceCodeToCoverageTreeMapper = snapshotContainer.GetComponent<ISourceCodeToCoverageTreeMapper>();

                    // The callback runs for each text control that is visible now or becomes
                    // visible later. Its lifetime ends when the control stops being visible or the
                    // snapshot lifetime ends.
                    textControlManager.VisibleTextControls.View(
                        snapshotLifetime,
                        (textControlVisibilityLifetime,
                            textControl) =>
                        {
                            IDocument document = textControl.Document;

                            // NOTE The document markup lifetime and text control lifetime are different, and the document markup
                            // is the one containing highlighters and their coverage data, so we need to tie our own updater
                            // to this document markup lifetime (or even longer, as long as we want to show the code insights)
                            IDocumentCoverageMarkup documentCoverageMarkup = documentCoverageMarkupProvider
                                .TryGetOrCreateCoverageMarkup(document, textControlVisibilityLifetime);

                            // Without coverage markup for this document no updater is created, so
                            // the document gets no code insights.
                            if (documentCoverageMarkup == null)
                                return;

                            var documentCodeInsightsUpdater = new DocumentCodeInsightsUpdater(
                                document,
                                psiDeclarationsInfoCollector,
                                sourceCodeToCoverageTreeMapper,
                                documentCoverageMarkup,
                                documentMarkupManager,
                                coveringTestsCodeInsightsProvider,
                                shellLocks,
                                logger);

                            // Passing the updater as an IDisposable calls its Dispose when the
                            // visibility lifetime terminates. That terminates the updater's own
                            // lifetime and clears its highlighters.
                            textControlVisibilityLifetime.OnTermination(documentCodeInsightsUpdater);
                        }
                    );
                }
            )
        );
    }

    private class DocumentCodeInsightsUpdater : IDisposable
    {
        private readonly ICoveringTestsCodeInsightsProvider myCodeInsightsProvider;
        /// <summary>
        /// Holds only highlighters this updater created, keyed by coverage node. Each update
        /// compares against it to decide which highlighters to keep, replace or delete.
        /// </summary>
        private readonly IDictionary<CoverageNodeId, IHighlighter> myCoverageNodeIdsToHighlighters;
        private readonly IDocument myDocument;
        private readonly IDocumentCoverageMarkup myDocumentCoverageMarkup;
        private readonly IDocumentMarkupManager myDocumentMarkupManager;
        private readonly LifetimeDefinition myLifetimeDef;
        private readonly ILogger myLogger;
        private readonly IPsiDeclarationsInfoCollector myPsiDeclarationsInfoCollector;
        private readonly IShellLocks myShellLocks;
        private readonly ISourceCodeToCoverageTreeMapper mySourceCodeToCoverageTreeMapper;
        /// <summary>
        /// Lifetime of the latest full update. Partial updates also run under it, so starting a new
        /// full update cancels both kinds. It is set to null by RemoveAll.
        /// </summary>
        private LifetimeDefinition? myUpdateAllLifetimeDef;

        /// <summary>
        /// Tail of the chain of update tasks. It starts completed so the first partial update can
        /// continue from it at once.
        /// </summary>
        private Task myCurrentUpdateTask = Task.CompletedTask;

        public DocumentCodeInsightsUpdater(
            [NotNull] IDocument document,
            [NotNull] IPsiDeclarationsInfoCollector psiDeclarationsInfoCollector,
            [NotNull] ISourceCodeToCoverageTreeMapper sourceCodeToCoverageTreeMapper,
            [NotNull] IDocumentCoverageMarkup documentCoverageMarkup,
            [NotNull] IDocumentMarkupManager documentMarkupManager,
            [NotNull] ICoveringTestsCodeInsightsProvider codeInsightsProvider,
            [NotNull] IShellLocks shellLocks,
            [NotNull] ILogger logger)
        {
            myDocument = document;
            myPsiDeclarationsInfoCollector = psiDeclarationsInfoCollector;
            mySourceCodeToCoverageTreeMapper = sourceCodeToCoverageTreeMapper;
            myDocumentCoverageMarkup = documentCoverageMarkup;
            myDocumentMarkupManager = documentMarkupManager;
            myCodeInsightsProvider = codeInsightsProvider;
            myShellLocks = shellLocks;
            myLogger = logger;

            // Rooted in the eternal lifetime rather than a caller lifetime, so it ends only
            // through Dispose. This lets the markup cleanup below run exactly once, at disposal.
            myLifetimeDef = Lifetime.Define(Lifetime.Eternal);

            myCoverageNodeIdsToHighlighters = new Dictionary<CoverageNodeId, IHighlighter>();

            psiDeclarationsInfoCollector.DeclarationsInfoChanged.Advise(
                myLifetimeDef.Lifetime,
                doc =>
                {
                    // The event fires for any document, so changes to other documents are ignored.
                    if (!doc.Equals(document))
                        return;

                    StartUpdateAll();
                }
            );

            // NOTE This is a hack designed to avoid PSI analysis (which might be long) when only coverage details changed.
            // Unfortunately, this is not something that can be implemented properly without significant refactoring
            // of modules responsible for Markup (DocumentUnitTestsCoverageMarkup), Highlighter Providers
            // (UnitTestsCoverageHighlighterProvider) and internal/public APIs for highlighters communication.
            documentCoverageMarkup.CoverageChanged.Advise(
                myLifetimeDef.Lifetime,
                args =>
                {
                    var updatedNodeIds = args.NodesWithChangedCoverageDetails;
                    // Matches only a non-null, empty set. For example, an empty set returns here,
                    // while null falls through and later triggers a full update because the
                    // changed nodes are unknown.
                    if (updatedNodeIds is { Count: 0 })
                        return;

                    // StartUpdateAll and StartUpdateChangedNodes assert the reentrancy guard, so
                    // the work is run or queued through the shell locks rather than called
                    // directly from the event.
                    myShellLocks.ExecuteOrQueue(
                        myLifetimeDef.Lifetime,
                        "CoveringTestsCodeInsightsManager.OnCoverageMarkupChanged",
                        () =>
                        {
                            if (args.NodesWithChangedCoverageDetails is not null)
                                StartUpdateChangedNodes(args.NodesWithChangedCoverageDetails);
                            else
                                StartUpdateAll();
                        }
                    );
                }
            );

            // Registered before the first update starts, so every highlighter added later is
            // removed when the lifetime ends.
            myLifetimeDef.Lifetime.OnTermination(RemoveAll);

            StartUpdateAll();
        }

        public void Dispose() => myLifetimeDef.Terminate();

        private void StartUpdateAll()
        {
            myShellLocks.ReentrancyGuard.AssertGuarded();

            // Terminating the previous full-update lifetime stops an in-flight UpdateAllAsync at
            // its next liveness check. It also cancels partial updates still waiting on that
            // lifetime.
            myUpdateAllLifetimeDef?.Terminate();

            myUpdateAllLifetimeDef = myLifetimeDef.Lifetime.CreateNested();

            myCurrentUpdateTask = UpdateAllAsync(myUpdateAllLifetimeDef.Lifetime);
            // Faults are logged rather than left unobserved.
            myCurrentUpdateTask.LogOnFaulted(myLogger);
        }

        private void StartUpdateChangedNodes(IReadOnlySet<CoverageNodeId> coverageNodeIds)
        {
            myShellLocks.ReentrancyGuard.AssertGuarded();

            // Relies on StartUpdateAll having run first, which the constructor guarantees. Binding
            // to the full-update lifetime means a later full update cancels this partial one.
            var updateLifetime = myUpdateAllLifetimeDef!.Lifetime;

            // Chaining with TaskContinuationOptions.None runs the partial update after the
            // previous task ends, whatever its outcome. A partial update therefore never
            // interleaves with an earlier update's markup changes. The lifetime is passed as the
            // cancellation token.
            myCurrentUpdateTask = myCurrentUpdateTask.ContinueWith(
                _ => UpdateChangedNodes(updateLifetime, coverageNodeIds),
                updateLifetime,
                TaskContinuationOptions.None,
                myShellLocks.Tasks.GuardedMainThreadScheduler
            );

            myCurrentUpdateTask.LogOnFaulted(myLogger);
        }

        /// <summary>
        /// Works in two phases. First it awaits a coverage node lookup for each eligible
        /// declaration without holding a lock. Then, under the read lock, it applies the
        /// differences to the markup in one batch.
        /// </summary>
        private async Task UpdateAllAsync(Lifetime lifetime)
        {
            var declarationInfosWithSourceCodeInfos = new List<(CoverageNodeId? coverageNodeId, PsiDeclarationInfo declarationInfo)>();

            var declarationInfos = myPsiDeclarationsInfoCollector.GetDeclarationsInfo(myDocument);
            foreach (var declarationInfo in declarationInfos)
            {
                lifetime.ThrowIfNotAlive();

                if (!ShouldCreateHighlighter(declarationInfo))
                    continue;

                // Declarations the mapper cannot place in the coverage tree are dropped and get no
                // highlighter.
                var coverageNodeId = await mySourceCodeToCoverageTreeMapper.TryFindCoverageNode(declarationInfo.SourceCodeInfo);
                if (coverageNodeId is not null)
                    declarationInfosWithSourceCodeInfos.Add((coverageNodeId, declarationInfo));
            }

            // Goes through the shell locks' task helper before the markup phase. The lifetime
            // passed in lets a cancelled update stop here.
            await myShellLocks.Tasks.YieldToIfNeeded(lifetime);

            using (myShellLocks.UsingReadLock())
            {
                var markupModelNullable = myDocumentMarkupManager.TryGetMarkupModel(myDocument);

                // With no markup model there is nothing to update. The dictionary is cleared so
                // later updates start fresh and do not reuse stale highlighters.
                if (markupModelNullable is not { } markupModel)
                {
                    myCoverageNodeIdsToHighlighters.Clear();
                    return;
                }

                // Groups every add and remove below into one markup batch that closes when the
                // block exits.
                using var _ = markupModel.BatchChangeCookie("'Covering Tests' code insights update");

                // Every tracked node starts out as stale, and a node is taken out of this set once
                // it is found again. For example, with {A, B} tracked and {B, C} found, A is
                // deleted, B is kept or replaced, and C is created.
                var coverageNodeIdsToDelete = myCoverageNodeIdsToHighlighters.Keys.ToHashSet();

                foreach ((var coverageNodeId, var declarationInfo) in declarationInfosWithSourceCodeInfos)
                {
                    lifetime.ThrowIfNotAlive();

                    var textRange = declarationInfo.NameRange;
                    if (textRange is null)
                        continue;

                    // Declaration ranges were collected earlier. Any range that no longer fits in
                    // the document is skipped, and its node is then deleted if it was tracked.
                    var documentTextRange = markupModel.Document.DocumentRange;
                    if (!documentTextRange.Contains(textRange.Value))
                        continue;

                    // Nodes without unit-test coverage details are skipped and, if tracked, their
                    // highlighters are deleted at the end.
                    if (myDocumentCoverageMarkup.TryGetAggregatedCoverageDetails(coverageNodeId) is not IUnitTestsCoverageDetails coverageDetails)
                        continue;

                    coverageNodeIdsToDelete.Remove(coverageNodeId);

                    if (myCoverageNodeIdsToHighlighters.TryGetValue(coverageNodeId, out var oldHighlighter))
                    {
                        var oldHighlighting = oldHighlighter.GetHighlighting<ICoveringTestsCodeInsightsHighlighting>();
                        // A highlighter with the same range and equal coverage details is kept as
                        // it is, avoiding needless markup churn.
                        if (textRange.Value.Equals(oldHighlighter.Range) && coverageDetails.Equals(oldHighlighting?.CoverageDetails))
                            continue;

                        myCoverageNodeIdsToHighlighters.Remove(coverageNodeId);
                        markupModel.RemoveHighlighter(oldHighlighter);
                    }

                    // Returns null when no tests cover the node, and the node then stays
                    // untracked. If two declarations map to one node, the second replaces the
                    // first's highlighter because its range differs, so the last one wins.
                    var newHighlighter = TryCreateHighlighter(declarationInfo.DeclaredElementName, coverageDetails, textRange.Value, markupModel);
                    if (newHighlighter is not null)
                        myCoverageNodeIdsToHighlighters[coverageNodeId] = newHighlighter;
                }

                // Every id left in this set came from the dictionary's keys, so the indexer finds
                // it.
                foreach (var coverageNodeId in coverageNodeIdsToDelete)
                {
                    var highlighter = myCoverageNodeIdsToHighlighters[coverageNodeId];
                    myCoverageNodeIdsToHighlighters.Remove(coverageNodeId);
                    markupModel.RemoveHighlighter(highlighter);
                }
            }
        }

        /// <summary>
        /// Declarations without a name range and property or event accessors never get a
        /// highlighter.
        /// </summary>
        private static bool ShouldCreateHighlighter(PsiDeclarationInfo declarationInfo)
            => declarationInfo.NameRange.HasValue && !declarationInfo.IsAccessor;

        /// <summary>
        /// Refreshes only nodes that already have a highlighter. New nodes appear only after a full
        /// update.
        /// </summary>
        private void UpdateChangedNodes(Lifetime lifetime, IEnumerable<CoverageNodeId> coverageNodeIds)
        {
            using (myShellLocks.UsingReadLock())
            {
                var markupModelNullable = myDocumentMarkupManager.TryGetMarkupModel(myDocument);

                if (markupModelNullable is not { } markupModel)
                    return;

                using var _ = markupModel.BatchChangeCookie("'Covering Tests' code insights update for changed coverage nodes");

                foreach (var nodeId in coverageNodeIds)
                {
                    lifetime.ThrowIfNotAlive();

                    if (!myCoverageNodeIdsToHighlighters.TryGetValue(nodeId, out var highlighter))
                        continue;

                    // That actually sometimes happen
                    if (!highlighter.Range.IsValid)
                        continue;

                    // Once aggregated unit-test details are gone, the highlighter is removed and
                    // the node is no longer tracked.
                    if (myDocumentCoverageMarkup.TryGetAggregatedCoverageDetails(nodeId) is not IUnitTestsCoverageDetails coverageDetails)
                    {
                        myCoverageNodeIdsToHighlighters.Remove(nodeId);
                        markupModel.RemoveHighlighter(highlighter);
                        continue;
                    }

                    var codeInsightsHighlighting = highlighter.GetHighlighting<ICoveringTestsCodeInsightsHighlighting>();
                    // Equal details leave the existing highlighter untouched.
                    if (coverageDetails.Equals(codeInsightsHighlighting?.CoverageDetails))
                        continue;

                    myCoverageNodeIdsToHighlighters.Remove(nodeId);
                    markupModel.RemoveHighlighter(highlighter);

                    // Reuses the old highlighter's range and the declared name stored in its
                    // highlighting. The name is null if the old highlighter carried no such
                    // highlighting.
                    var newHighlighter = TryCreateHighlighter(codeInsightsHighlighting?.DeclaredElementName, coverageDetails, highlighter.Range, markupModel);
                    if (newHighlighter is not null)
                        myCoverageNodeIdsToHighlighters[nodeId] = newHighlighter;
                }
            }
        }

        /// <summary>
        /// Runs when the updater's lifetime terminates. It first cancels any full or partial update
        /// so none can add highlighters after the cleanup.
        /// </summary>
        private void RemoveAll()
        {
            myShellLocks.ReentrancyGuard.AssertGuarded();

            myUpdateAllLifetimeDef?.Terminate();
            myUpdateAllLifetimeDef = null;

            using (myShellLocks.UsingReadLock())
            {
                myCoverageNodeIdsToHighlighters.Clear();

                var markupModel = myDocumentMarkupManager.TryGetMarkupModel(myDocument);
                if (markupModel is null)
                    return;

                // Removes by key, so any highlighter registered under this key for the document is
                // removed, including ones not in the dictionary.
                markupModel.RemoveHighlighters("CoveringTestsCodeInsights");
            }
        }

        private IHighlighter TryCreateHighlighter(
            string declaredElementName,
            IUnitTestsCoverageDetails coverageDetails,
            TextRange range,
            IDocumentMarkup documentMarkup)
        {
            // A node covered by zero tests gets no code insight.
            if (coverageDetails.TotalTestsCount == 0)
                return null;

            var highlighting = myCodeInsightsProvider.CreateHighlighting(
                declaredElementName,
                coverageDetails,
                range.CreateDocumentRange(myDocument)
            );

            // The key is what RemoveAll uses to clear these highlighters. The wrapped highlighting
            // is what GetHighlighting reads back in later updates to compare coverage details and
            // recover the declared name.
            return documentMarkup.AddHighlighterRegistered(
                "CoveringTestsCodeInsights",
                range,
                AreaType.EXACT_RANGE,
                null,
                "CoveringTestsCodeInsights",
                null,
                null,
                null,
                new UserDataWrapper(highlighting)
            );
        }
    }
}
