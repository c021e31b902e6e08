// Stands in for the coverage engine's keeper of the snapshot's assemblies in step with builds: it reports a bound workspace, gives the projects' build outputs and runs coverage work on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.changes;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ProjectModel.Tasks;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;

/// <summary>
/// Only subscribes to workspace binding, and its handler does nothing here. The other arguments go
/// unused, and this class never fires RebuiltAssembliesSynchronized. Both OnCoverageScheduler
/// overloads run the action at once while the lifetime is alive, ignoring name and cancelPrevious.
/// </summary>
public abstract class SolutionCoverageSnapshotAssembliesSynchronizer
{
  protected SolutionCoverageSnapshotAssembliesSynchronizer(Lifetime lifetime, ILogger logger, ISolution solution, ISolutionBuilder solutionBuilder,
    IFiltersProvider filtersProvider, ChangeManager changeManager, ISolutionCoverageWorkspaceController workspaceController,
    ISolutionCoverageEvents solutionCoverageEvents, ISolutionCoverageNotificationsSink notificationsSink, ISolutionCoverageThreading threading,
    ISolutionLoadTasksScheduler loadTasksScheduler, BuildRequestInfoGetter buildRequestInfoGetter, IContinuousTestingOwnBuildsRegistry ownBuildsRegistry,
    IShellLocks shellLocks)
  {
    workspaceController.BoundToWorkspace.Advise(lifetime, WhenWorkspaceBoundAndSolutionIsLoaded);
  }

  public Signal<AssembliesSynchronizedEventArgs> RebuiltAssembliesSynchronized { get; } = new(nameof(RebuiltAssembliesSynchronized));

  protected virtual void WhenWorkspaceBoundAndSolutionIsLoaded(IWorkspace workspace)
  {
  }

  /// <summary>The projects' build outputs for each of their target frameworks.</summary>
  protected virtual ISet<FileSystemPath> GetProjectsOutputFiles(IReadOnlyCollection<IProject> projects) =>
    projects.SelectMany(project => project.TargetFrameworkIds.Select(project.GetOutputFilePath))
      .Where(path => path != null).Select(path => path!.ToNativeFileSystemPath()).ToHashSet();

  protected void OnCoverageScheduler(Lifetime lifetime, Action action)
  {
    if (lifetime.IsAlive) action();
  }

  protected Task OnCoverageScheduler(Lifetime lifetime, string name, Func<Task> action, bool cancelPrevious) =>
    lifetime.IsAlive ? action() : Task.CompletedTask;
}
