// Stands in for the coverage engine's helper deciding what continuous testing builds.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting;

public interface IContinuousTestingBuildHelper
{
}
