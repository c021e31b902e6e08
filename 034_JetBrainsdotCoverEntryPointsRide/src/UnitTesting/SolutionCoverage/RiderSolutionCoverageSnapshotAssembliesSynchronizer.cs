/*
 * Keeps the cumulative solution-coverage snapshot in step with rebuilt test assemblies. During
 * synchronization, each target framework of every live user-view project is asked for an
 * alternative artifact file. Resolved paths are returned and also added to a shared watched set,
 * while unresolved projects fall back to the base lookup. Every path in the set gets a file watch,
 * and a change or rename of that file schedules loading the assembly into the snapshot and then
 * raising the rebuilt-assemblies event. Ending the workspace clears the set and its watches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.changes;
using JetBrains.Application.FileSystemTracker;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.Build;
using JetBrains.dotCover.Workspace;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ProjectModel.Tasks;
using JetBrains.ReSharper.UnitTestFramework.Exploration.Artifacts;
using JetBrains.Rider.Backend.Features.Unity;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.SolutionCoverage
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderSolutionCoverageSnapshotAssembliesSynchronizer : SolutionCoverageSnapshotAssembliesSynchronizer
  {
    private readonly IFiltersProvider myFiltersProvider;
    private readonly Lifetime myLifetime;
    private readonly ICollectionEvents<FileSystemPath> myOutputFilesToWatch;
    private readonly IShellLocks myShellLocks;
    private readonly IUnitTestProjectArtifactResolver myUnitTestProjectArtifactResolver;
    private readonly IUnityController myUnityController;
    private readonly ISolutionCoverageWorkspaceController myWorkspaceController;



    public RiderSolutionCoverageSnapshotAssembliesSynchronizer(Lifetime lifetime, ILogger logger, ISolution solution,
      ISolutionBuilder solutionBuilder, IFiltersProvider filtersProvider, ChangeManager changeManager,
      ISolutionCoverageWorkspaceController workspaceController, ISolutionCoverageEvents solutionCoverageEvents,
      ISolutionCoverageNotificationsSink solutionCoverageNotificationsSink,
      ISolutionCoverageThreading solutionCoverageThreading, ISolutionLoadTasksScheduler solutionLoadTasksScheduler,
      IUnitTestProjectArtifactResolver unitTestProjectArtifactResolver, IUnityController unityController,
      RiderBuildRequestInfoGetter buildRequestInfoGetter, IContinuousTestingOwnBuildsRegistry ownBuildsRegistry,
      IFileSystemTracker fileSystemTracker,
      IShellLocks shellLocks) : base(lifetime, logger, solution, solutionBuilder, filtersProvider, changeManager,
      workspaceController, solutionCoverageEvents, solutionCoverageNotificationsSink, solutionCoverageThreading,
      solutionLoadTasksScheduler, buildRequestInfoGetter, ownBuildsRegistry, shellLocks)
    {
      myLifetime = lifetime;
      myFiltersProvider = filtersProvider;
      myWorkspaceController = workspaceController;
      myUnitTestProjectArtifactResolver = unitTestProjectArtifactResolver;
      myUnityController = unityController;
      myShellLocks = shellLocks;
      // Used both during synchronization and on the coverage scheduler, so every access locks on
      // the collection itself.
      myOutputFilesToWatch =
        new CollectionEvents<FileSystemPath>(
          $"{nameof(RiderSolutionCoverageSnapshotAssembliesSynchronizer)}.OutputFilesToWatch",
          new HashSet<FileSystemPath>(), true);
      // Each path's watch lives only while that path stays in the set and the component lifetime
      // lasts, so clearing the set stops its watches.
      myOutputFilesToWatch.View(lifetime, (watchLifetime, filePath) =>
      {
        fileSystemTracker.AdviseFileChanges(watchLifetime, filePath.ToVirtualFileSystemPath(),
          change => { OnWatchedOutputFileChanged(watchLifetime, change); });
      });
    }



    protected override void WhenWorkspaceBoundAndSolutionIsLoaded(IWorkspace workspace)
    {
      // Clearing the watched set drops all file watches. The clear is scheduled on the component
      // lifetime, not on the ending workspace lifetime.
      workspace.Lifetime.OnTermination(() =>
      {
        OnCoverageScheduler(myLifetime, () =>
        {
          lock (myOutputFilesToWatch)
          {
            myOutputFilesToWatch.Clear();
          }
        });
      });
      if (myUnityController.IsUnitySolution())
      {
        // For Unity solutions, the snapshot updater ignores target frameworks when matching
        // modules.
        workspace.GetComponent<ICumulativeSnapshotUpdater>().IgnoreTargetFrameworksWhenMatchingModules.Value = true;
      }
    }



    protected override ISet<FileSystemPath> GetProjectsOutputFiles(IReadOnlyCollection<IProject> projects)
    {
      var filesToSynchronize = new HashSet<FileSystemPath>();
      var remainingProjects = new List<IProject>();

      // The read lock is held until the method returns, including during the base lookup for the
      // remaining projects.
      using var _ = myShellLocks.UsingReadLock();

      // Only valid, alive projects from the user's view are considered; all others contribute no
      // files.
      foreach (IProject project in projects.Where(prj =>
                 prj.IsValidAndAlive() && ProjectUtil.IsProjectFromUserView(prj)))
      {
        foreach (TargetFrameworkId targetFrameworkId in project.TargetFrameworkIds)
        {
          // Work is done per target framework. A project with some resolvable and some
          // unresolvable frameworks both adds files here and goes to the base lookup, once for
          // each unresolved framework.
          if (myUnitTestProjectArtifactResolver.TryGetOnlyAlternativeArtifactFilePath(
                project, targetFrameworkId, out FileSystemPath outputFile))
          {
            lock (myOutputFilesToWatch)
            {
              // The check adds each path only once, which keeps one watch per path.
              if (!myOutputFilesToWatch.Contains(outputFile))
              {
                myOutputFilesToWatch.Add(outputFile);
              }
            }

            // Already-watched paths are still returned, so they are synchronized again on every
            // call.
            filesToSynchronize.Add(outputFile);
          }
          else
          {
            remainingProjects.Add(project);
          }
        }
      }

      if (remainingProjects.Count > 0)
      {
        // Base results are merged into the same set, so a path reached by both routes appears
        // once.
        filesToSynchronize.AddRange(base.GetProjectsOutputFiles(remainingProjects));
      }

      return filesToSynchronize;
    }



    private void OnWatchedOutputFileChanged(Lifetime watchLifetime, FileSystemChangeDelta change)
    {
      // Any change type other than a content change or a rename is ignored.
      if (change.ChangeType != FileSystemChangeType.CHANGED && change.ChangeType != FileSystemChangeType.RENAMED)
      {
        return;
      }

      OnCoverageScheduler(
        watchLifetime,
        "Loading assemblies data",
        () =>
        {
          // Stays null if TryExecuteWithWorkspace does not run the callback.
          Task<bool> addDataTask = null;
          myWorkspaceController.TryExecuteWithWorkspace(workspace =>
          {
            ICumulativeSnapshotUpdater snapshotUpdater = workspace.GetComponent<ICumulativeSnapshotUpdater>();

            // The old path is loaded; for a rename the path after the rename is loaded.
            addDataTask = snapshotUpdater.AddDataFromAssembliesAsync(
              NullProgressId.Instance,
              new[] {(change.ChangeType == FileSystemChangeType.RENAMED ? change.NewPath : change.OldPath).FullPath},
              myFiltersProvider.GetExcludedAssemblies(),
              myFiltersProvider.GetExcludedAttributes());
          });

          if (addDataTask == null)
          {
            // Without a workspace, the work ends as a task completed with
            // OperationCanceledException, and no event is raised.
            return Task.FromException(new OperationCanceledException());
          }

          // The event fires on the shell task scheduler only when loading ran to completion, and
          // it passes the load's boolean result. A cancelled or faulted load raises nothing, and
          // the continuation is tied to the component lifetime.
          addDataTask.ContinueWith(t =>
            {
              RebuiltAssembliesSynchronized.Fire(
                new AssembliesSynchronizedEventArgs(t.Result, null));
            }, myLifetime, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted, myShellLocks.Tasks.Scheduler);

          // The load task, not its continuation, is returned, so the scheduler tracks the loading
          // itself.
          return addDataTask;
        },
        true);
    }
  }
}
