// Stands in for the coverage engine's causes of a continuous testing run.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public enum ContinuousTestingTriggerType
{
  OnSave,
  OnBuild,
  Explicit
}
