// Stands in for the coverage engine's source of continuous testing runs.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public interface IContinuousTestingTrigger
{
  ISignal<ContinuousTestingTriggerEventArgs> Fired { get; }
}
