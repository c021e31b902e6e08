// Stands in for the coverage engine's events of solution coverage; nothing here raises them.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageEvents : ISolutionCoverageEvents
{
}
