// Stands in for the coverage engine's registry of builds continuous testing started itself.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public interface IContinuousTestingOwnBuildsRegistry
{
}
