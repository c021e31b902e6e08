/*
 * Presentation-side wrapper over IEtwHostController. It mirrors the controller's IsHostRunning
 * into its own property and forwards start and recheck requests. Manual starts are also recorded
 * in solution statistics.
 */
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util.Concurrency.Threading;
using DPA.Core.DataCollector;
using DPA.Core.Session;

namespace DPA.Core.DataCollector.Etw;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class EtwPresentationCollectorHost : IPresentationCollectorHost
{
  private readonly SequentialScheduler myScheduler;
  [NotNull]
  private readonly IEtwHostController myHostController;
  private readonly ISolutionStatistics mySolutionStatistics;
  private readonly Lifetime myLifetime;
  private readonly ViewableProperty<bool> myHostIsRunning = new();

  public EtwPresentationCollectorHost(
    SequentialScheduler scheduler,
    [NotNull] IEtwHostController hostController,
    ISolutionStatistics solutionStatistics,
    Lifetime lifetime)
  {
    myScheduler = scheduler;
    myHostController = hostController;
    mySolutionStatistics = solutionStatistics;
    myLifetime = lifetime;

    hostController.IsHostRunning.Advise(lifetime, isRunning =>
    {
      // Each change is posted through ShellLifetimes.StartMainUnguarded under this lifetime
      // instead of being set directly from the controller's callback.
      ShellLifetimes.StartMainUnguarded(lifetime, () => myHostIsRunning.Value = isRunning);
    });
  }

  public IReadonlyProperty<bool> HostIsRunning => myHostIsRunning;

  public void RunEtwHost()
  {
    // Counted before asking the controller, so the statistic is recorded even if host creation
    // fails.
    mySolutionStatistics.EtwStartedManually();
    myHostController.RunEtwHost();
  }

  public void ScheduleStatusUpdates() => myHostController.ScheduleStatusUpdates();
}
