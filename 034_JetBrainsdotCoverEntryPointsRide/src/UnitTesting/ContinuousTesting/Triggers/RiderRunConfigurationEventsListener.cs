/*
 * Suspends the continuous-testing triggers while a process started from the IDE is running. For
 * each scheduled process start, it opens a lifetime nested in the component's lifetime and queues
 * the suspension through the reentrancy guard on that lifetime. It then waits for the first
 * finished or terminated notification for the process, which ends the nested lifetime and resumes
 * the triggers.
 */
using JetBrains.Rider.Model;
using System;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ContinuousTesting.Triggers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderRunConfigurationEventsListener
  {
    public RiderRunConfigurationEventsListener(Lifetime lifetime,
      SolutionModel solutionModel,
      IContinuousTestingTriggerSuspender continuousTestingTriggerSuspender,
      IThreading threading)
    {
      var durableLifetime = lifetime;
      var triggerSuspender = continuousTestingTriggerSuspender;
      var threadingRef = threading;
      var ideActionsNotifier = solutionModel.GetCurrentSolution().GetDotCoverModel().IdeActionsNotifier;
      ideActionsNotifier.ProcessStartScheduled.Advise(durableLifetime, _ =>
      {
        // Each start gets its own nested lifetime, which keeps that run's suspension and its two
        // subscriptions apart from other runs.
        var suspensionLifetimeDef = durableLifetime.CreateNested();
        if (Equals(triggerSuspender, null))
          lifetime.AddAction(() => suspensionLifetimeDef.Terminate());
        threadingRef.ReentrancyGuard.ExecuteOrQueue(suspensionLifetimeDef,
          "RiderRunConfigurationEventsListener: Suspend OnSaveTrigger", () =>
          {
            triggerSuspender.Suspend();
            ProcessFinishedOrTerminated(() => triggerSuspender.Resume());
          });

        // The nested lifetime is terminated before the action runs, which drops both
        // subscriptions, so whichever of finished or terminated arrives first resumes the triggers
        // once and the other is ignored.
        void ProcessFinishedOrTerminated(Action action)
        {
          ideActionsNotifier.ProcessFinished.Advise(suspensionLifetimeDef.Lifetime, _ =>
          {
            suspensionLifetimeDef.Terminate();
            action();
          });
          ideActionsNotifier.ProcessTerminated.Advise(suspensionLifetimeDef.Lifetime, _ =>
          {
            suspensionLifetimeDef.Terminate();
            action();
          });
        }
      });
    }
  }
}
