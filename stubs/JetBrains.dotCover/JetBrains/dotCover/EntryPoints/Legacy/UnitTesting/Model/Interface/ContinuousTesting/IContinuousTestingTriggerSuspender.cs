// Stands in for the coverage engine's switch that holds continuous testing triggers back.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public interface IContinuousTestingTriggerSuspender
{
  bool IsSuspended();

  void Suspend();

  void Resume();
}
