/*
 * Export progress is shown as a task in the IDE's background task list instead of a status bar
 * indicator. AddProgress converts each progress indicator model into a background progress
 * description and registers it with the background progress manager under the caller's lifetime.
 * CanAddProgress always returns true, so callers never fall back to another submitter.
 */
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Annotations;
using JetBrains.DotTrace.Features.ShellComponents.Local;
using JetBrains.DotTrace.Features.Export;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.ProjectsHost.SolutionHost.Progress;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class BackgroundTaskExportProgressSubmitter : IExportProgressSubmitter,
                                                       IHideImplementation<StatusBarExportProgressSubmitter>
  {
    /// <summary>
    /// Shared manager that holds every task this submitter adds.
    /// </summary>
    [NotNull] private readonly BackgroundProgressManager myBackgroundProgressManager;

    public BackgroundTaskExportProgressSubmitter([NotNull] BackgroundProgressManager backgroundProgressManager)
    {
      myBackgroundProgressManager = backgroundProgressManager;
    }

    public void AddProgress(Lifetime lifetime, IProgressIndicatorModel progress)
    {
      // The task is registered under the caller's lifetime, not the component's, so each export's
      // entry is bound to that export's own lifetime.
      myBackgroundProgressManager.AddNewTask(lifetime, BackgroundProgressBuilder.FromProgressIndicator(progress));
    }

    public bool CanAddProgress()
    {
      // No state is checked, so progress is accepted even before any task has been added.
      return true;
    }
  }
}
