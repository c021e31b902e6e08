/*
 * Turns file-save actions reported by the IDE into continuous-testing trigger events. While the
 * application-wide on-save trigger setting is true, the component listens to the save
 * notifications from the dotCover model. Each save fires the Fired signal with shared arguments
 * that ask for a build. If the suspender reports the trigger as suspended, the save is only
 * logged.
 */
using JetBrains.Rider.Model;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.ViewModels.Interface.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ContinuousTesting.Triggers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderContinuousTestingOnSaveTrigger : IContinuousTestingTrigger
  {
    /// <summary>
    /// One instance is reused for every firing and marks the trigger type as on-save with a build
    /// requested first.
    /// </summary>
    private static readonly ContinuousTestingTriggerEventArgs EventArgs =
      ContinuousTestingTriggerEventArgs.WithBuild(ContinuousTestingTriggerType.OnSave);

    private readonly ILogger myLogger;
    private readonly IContinuousTestingTriggerSuspender mySuspender;

    public RiderContinuousTestingOnSaveTrigger(
      Lifetime lifetime,
      SolutionModel solutionModel,
      ISettingsStore settingsStore,
      IContinuousTestingTriggerSuspender suspender)
    {
      mySuspender = suspender.AssertNotNull(nameof(suspender));
      myLogger = Logger.GetLogger<RiderContinuousTestingOnSaveTrigger>();
      // Fired is assigned before the setting is bound, so it already exists once any save
      // subscription is in place.
      Fired = new Signal<ContinuousTestingTriggerEventArgs>(
        (PropertyId<ContinuousTestingTriggerEventArgs>) "RiderContinuousTestingOnSaveTrigger.Fired", myLogger);
      // The save subscription lives on the lifetime that WhenTrue supplies, which ends when the
      // setting turns false, so saves stop firing the signal until the setting is true again.
      settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide)
        .GetValueProperty(lifetime, ContinuousTestingSettingsKey.TriggerOnSaveExpression).WhenTrue(lifetime,
          triggerModeLifetime => solutionModel.GetCurrentSolution().GetDotCoverModel().IdeActionsNotifier
            .SaveActionPerformed.Advise(triggerModeLifetime, _ => OnSave()));
    }

    public ISignal<ContinuousTestingTriggerEventArgs> Fired { get; }

    private void OnSave()
    {
      if (mySuspender.IsSuspended())
      {
        myLogger.Verbose("Save event detected, but trigger is suspended now");
      }
      else
      {
        Fired.Fire(EventArgs);
      }
    }
  }
}
