// Stands in for the coverage engine's continuous testing modes, named as the run mode setting stores them.
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public static class DotCoverContinuousTestingModes
{
  public static readonly ContinuousTestingMode RunAll = new("RunAll", Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_RunAll);

  public static readonly ContinuousTestingMode RunNewAndOutdated = new("RunNewAndOutdated", Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_RunNewAndOutdated);

  public static readonly ContinuousTestingMode CoverNewAndOutdated = new("CoverNewAndOutdated", Strings.DotCoverOptions_ContinuousTesting_ContinuousTestingMode_CoverNewAndOutdated);
}
