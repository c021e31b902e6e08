// Stands in for the coverage engine's registry of builds continuous testing started itself.
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting;

[SolutionComponent]
public class ContinuousTestingOwnBuildsRegistry : IContinuousTestingOwnBuildsRegistry
{
}
