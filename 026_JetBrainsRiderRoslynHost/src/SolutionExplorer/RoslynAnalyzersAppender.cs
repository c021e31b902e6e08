/*
 * Keeps the Solution Explorer's analyzer nodes in step with diagnostics reported by the Roslyn
 * host. Once Roslyn is initialized, it subscribes to diagnostic updates. Each batch is handled
 * under a read lock: for every project, target framework and analyzer it finds the matching
 * analyzer reference node, removes child diagnostics whose id is no longer reported, and adds the
 * new ones. myDiagnosticIdMap mirrors the added items by id, so severity changes can refresh each
 * matching item and duplicates are skipped. When the Roslyn worker lifetime ends, the map is
 * cleared and all analyzer children are removed, unless the solution is invalid or loading from
 * cache.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Impl;
using JetBrains.Rider.Backend.Env;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;
using JetBrains.RdBackend.Common.Features.Util.Tree;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Core.Analyzers;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.Roslyn.Host.Integration.Settings;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Rider.Roslyn.Host.SolutionExplorer
{
    [ZoneMarker(typeof(IRiderFeatureZone))]
    [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
    public class RoslynAnalyzersAppender
    {
        private readonly ILogger myLogger;
        private readonly ISolution mySolution;
        private readonly IShellLocks myShellLocks;
        private readonly ProjectReferencesAppender myProjectReferencesAppender;
        private readonly ProjectModelViewHost myProjectModelViewHost;
        private readonly IRoslynFacade myRoslynFacade;
        private readonly RoslynSettingsServiceSolutionLevel myRoslynSettingsService;

        /// <summary>
        /// Diagnostic id -> Presented in Project Model diagnostic
        /// </summary>
        private readonly OneToSetMap<string, RoslynAnalyzerDiagnosticDescriptor> myDiagnosticIdMap = new();


        public RoslynAnalyzersAppender(
            Lifetime lifetime, ILogger logger, ISolution solution, IShellLocks shellLocks,
            ProjectReferencesAppender projectReferencesAppender, ProjectModelViewHost projectModelViewHost,
            RoslynInitializedMonitor roslynInitializedMonitor, IRoslynFacade roslynFacade, RoslynSettingsServiceSolutionLevel roslynRoslynSettingsService)
        {
            myLogger = logger;
            mySolution = solution;
            myShellLocks = shellLocks;
            myProjectReferencesAppender = projectReferencesAppender;
            myProjectModelViewHost = projectModelViewHost;
            myRoslynFacade = roslynFacade;
            myRoslynSettingsService = roslynRoslynSettingsService;

            // ViewRoslynInitialized runs each time Initialized turns true, with a lifetime
            // covering that true period, so subscriptions made inside it end when Roslyn goes
            // away.
            roslynInitializedMonitor.Initialized.WhenTrue(lifetime, ViewRoslynInitialized);

            // Each diagnostic id signalled by SeveritySet is handed to UpdateDiagnostic so the
            // items shown for that id can be redrawn.
            myRoslynSettingsService.SeveritySet.Advise(lifetime, UpdateDiagnostic);
        }

        private void UpdateDiagnostic(string diagnosticId)
        {
            // The id map and the view host are only mutated on the main thread, so this is checked
            // before reading the map.
            mySolution.Locks.AssertMainThread();

            // The batch cookie groups all item updates until it is disposed; an id with no entries
            // yields an empty set and nothing is updated.
            using var _ = myProjectModelViewHost.CreateBatchCookie();
            foreach (var descriptor in myDiagnosticIdMap.GetValuesSafe(diagnosticId))
                myProjectModelViewHost.UpdateItemIfExists(descriptor);
        }

        private void ViewRoslynInitialized(Lifetime roslynWorkerLifetime)
        {
            // Cleanup is run at once if the main thread allows, otherwise queued, so the view and
            // map are not left holding items from a worker that no longer exists.
            roslynWorkerLifetime.OnTermination(() => { mySolution.Locks.ExecuteOrQueue($"{nameof(RoslynAnalyzersAppender)}.{nameof(CleanAllAnalyzerReferences)}", CleanAllAnalyzerReferences); });

            // The diagnostics subscription is bound to roslynWorkerLifetime and ends together with
            // the cleanup registered above.
            myRoslynFacade.ScopeFacade<IRoslynDiagnosticsTrackerFacade>(f => { f.ViewDiagnostics(roslynWorkerLifetime, ViewDiagnostics); });
        }

        private void ViewDiagnostics(
            Lifetime viewLifetime,
            IReadOnlyList<IRoslynDiagnosticsTrackerFacade.UpdatedDiagnostic> updatedDiagnostics)
        {
           // Updates are processed with a read lock held, and the queued work is tied to
           // viewLifetime, which is also passed down to every per-project call.
           myShellLocks.QueueReadLock(viewLifetime, nameof(RoslynAnalyzersAppender), () =>
            {
                foreach (var (project, tfm, analyzerReference, diagnosticsList) in updatedDiagnostics)
                    // ReSharper disable once AccessToDisposedClosure
                    ViewDiagnosticsMainThread(viewLifetime, project, tfm, analyzerReference, diagnosticsList);
            });
        }

        // Called from the main thread
        private void ViewDiagnosticsMainThread(
            Lifetime lifetime,
            IProject project,
            TargetFrameworkId tfm,
            RdAnalyzerReference analyzerReference,
            IReadOnlyList<RoslynDiagnostic> diagnostics)
        {
            // Without an Analyzers folder in the view there is no node to attach diagnostics to,
            // so the update for this project and framework is dropped.
            if (!TryGetAnalyzerReferences(project, tfm, out var analyzerReferences))
            {
                myLogger.Warn($"Unable to find analyzer references for {project.Name}/{tfm.Name}");
                return;
            }

            if (!TryFindParent(project, tfm, analyzerReference.Path, analyzerReferences, out var parent))
                return; // warning is logged inside

            // The full id set drives removal; the descriptor list holds only those not already
            // tracked.
            var (diagnosticIdsSet, diagnosticDescriptorsList) = Prepare(project, tfm, diagnostics);

            // Removal and additions share one batch cookie, so the view receives them as a single
            // change.
            using var _ = myProjectModelViewHost.CreateBatchCookie();
            // cleanup only modified diagnostic.
            CleanupCurrent(parent, diagnosticIdsSet);

            // A null list means every reported diagnostic is already shown, so only the cleanup
            // was needed.
            if (diagnosticDescriptorsList is null)
                return;

            // Add new diagnostics
            foreach (var diagnosticDescriptor in diagnosticDescriptorsList)
            {
                // Add returns false when an equal descriptor is already stored under this id,
                // which keeps the same item from being added to the view twice.
                if (myDiagnosticIdMap.Add(diagnosticDescriptor.DiagnosticId, diagnosticDescriptor))
                    myProjectModelViewHost.AddItem(diagnosticDescriptor, parent);
                else
                    myLogger.Trace($"Diagnostic item already added: {diagnosticDescriptor.DiagnosticId}");
            }
        }

        [ContractAnnotation("=> false, parent: null; => true, parent: notnull")]
        private bool TryFindParent(
            IProject project,
            TargetFrameworkId tfm,
            string analyzerReference,
            IEnumerable<RoslynAnalyzerReference> analyzerReferences,
            [NotNullWhen(true)] out RoslynAnalyzerReference? parent)
        {
            // index counts the references checked before a match; when none matches it equals the
            // list length, which the warning reports.
            var index = 0;
            parent = null;
            // References are matched by file name without extension, so a path ending in
            // Foo.Analyzers.dll matches a reference named Foo.Analyzers; the first match wins.
            var analyzerFileName = Path.GetFileNameWithoutExtension(analyzerReference);
            foreach (var reference in analyzerReferences)
            {
                if (reference.Name == analyzerFileName)
                {
                    parent = reference;
                    break;
                }

                index++;
            }

            if (parent is null)
            {
                myLogger.Warn($"Analyzer reference {analyzerReference} not found for {project.Name} {tfm.Name} in {index} list");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the ids of all reported diagnostics plus the descriptors not yet in the map, or
        /// null when there are none.
        /// </summary>
        private (HashSet<string> diagnosticIdsSet, List<RoslynAnalyzerDiagnosticDescriptor>? diagnosticDescriptors) Prepare(IProject project,
            TargetFrameworkId tfm, IReadOnlyList<RoslynDiagnostic> diagnostics)
        {
            // Prepare diagnostics list
            var diagnosticIdsSet = new HashSet<string>(diagnostics.Count);
            List<RoslynAnalyzerDiagnosticDescriptor>? diagnosticDescriptorsList = null;
            foreach (var roslynDiagnostic in diagnostics)
            {
                diagnosticIdsSet.Add(roslynDiagnostic.Descriptor.DiagnosticDescriptorId);
                var set = myDiagnosticIdMap[roslynDiagnostic.Descriptor.DiagnosticDescriptorId];
                var desc = new RoslynAnalyzerDiagnosticDescriptor(myRoslynSettingsService, roslynDiagnostic, project, tfm);
                // Membership is decided by descriptor equality against what is already tracked for
                // this id.
                if (!set.Contains(desc))
                {
                    // The list is created only when something is new, so the common no-change case
                    // allocates nothing.
                    diagnosticDescriptorsList ??= new List<RoslynAnalyzerDiagnosticDescriptor>(1);
                    diagnosticDescriptorsList.Add(desc);
                }
            }

            return (diagnosticIdsSet, diagnosticDescriptorsList);
        }

        /// <summary>
        /// Removes the descriptor children of parent whose id is missing from the reported set.
        /// With children CA1000 and CA2000 and reported ids {CA1000, CA3000}, only CA2000 is
        /// removed; CA3000 is added afterwards by the caller. Children that are not diagnostic
        /// descriptors are left alone.
        /// </summary>
        private void CleanupCurrent(RoslynAnalyzerReference parent, HashSet<string> diagnosticIdsSet)
        {
            // cleanup only modified diagnostic. 
            foreach (var analyzerDiagnosticDescriptor in myProjectModelViewHost.GetChildrenItems(parent)
                .OfType<RoslynAnalyzerDiagnosticDescriptor>())
            {
                if (diagnosticIdsSet.Contains(analyzerDiagnosticDescriptor.DiagnosticId))
                    continue;

                myProjectModelViewHost.RemoveItemIfExists(analyzerDiagnosticDescriptor);
                // The map entry is dropped together with the view item so a later report of the
                // same id can add it again.
                myDiagnosticIdMap.Remove(analyzerDiagnosticDescriptor.DiagnosticId, analyzerDiagnosticDescriptor);
            }
        }

        [ContractAnnotation("=> false, analyzerReferences: null; => true, analyzerReferences: notnull")]
        private bool TryGetAnalyzerReferences(IProject project, TargetFrameworkId targetFrameworkId,
            [NotNullWhen(true)] out IEnumerable<RoslynAnalyzerReference>? analyzerReferences)
        {
            analyzerReferences = null;
            // Fails at three points: no reference manager, no Analyzers folder mark for the
            // framework, or a mark that is not in the view. Only the first and last log a warning.
            var manager = myProjectReferencesAppender.GetManager(project);
            if (manager is null)
            {
                myLogger.WhenWarn()
                    ?.Warn(
                        $"Add analyzer: project reference manager not found for {project.Name} {project.Guid}");
                return false;
            }

            var mark = manager.GetFolderMark<AnalyzersFolderMark>(targetFrameworkId);
            if (mark is null)
                return false;

            if (!myProjectModelViewHost.HasItem(mark))
            {
                myLogger.WhenWarn()
                    ?.Warn(
                        $"Add analyzer: analyzers folder is not presented in project model {project.Name} {project.Guid}");
                return false;
            }

            var references = myProjectModelViewHost.GetChildrenItems(mark);
            // OfType is lazy, so the children are filtered only when the caller enumerates them.
            analyzerReferences = references.OfType<RoslynAnalyzerReference>();
            return true;
        }

        private void CleanAllAnalyzerReferences()
        {
            // if solution is invalid, then all analyzers will be removed as part of cleanup.
            // On backend start we get solution configuration file only and this configuration doesn't contains projects, 
            // so analyzers will be removed and once project is loaded analyzers will come again. This may lead to be removed `new` notification.
            if (!mySolution.IsValid() || (mySolution as SolutionElement)?.IsBeingLoadedFromCache?.Value == true)
                return;

            // Clearing the map first keeps it consistent with the view after every child below is
            // removed.
            mySolution.Locks.AssertMainThread();
            myDiagnosticIdMap.Clear();

            // The read lock covers walking all projects and frameworks; the batch cookie groups
            // every removal into one change.
            using var _ = ReadLockCookie.Create();
            using (myProjectModelViewHost.CreateBatchCookie())
            {
                // Unlike CleanupCurrent, this removes every child of each analyzer reference,
                // whatever its type.
                foreach (var project in mySolution.GetAllProjects())
                foreach (var targetFramework in project.GetAllTargetFrameworks())
                    if (TryGetAnalyzerReferences(project, targetFramework.FrameworkId, out var analyzerReferences))
                        foreach (var reference in analyzerReferences)
                        foreach (var child in myProjectModelViewHost.GetChildrenItems(reference))
                            myProjectModelViewHost.RemoveItemIfExists(child);
            }
        }
    }
}
