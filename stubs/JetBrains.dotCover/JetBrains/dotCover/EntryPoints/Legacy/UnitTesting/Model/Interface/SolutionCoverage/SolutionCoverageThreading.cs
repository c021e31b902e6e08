// Stands in for the coverage engine's threads of solution coverage; work runs on the caller's thread here.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageThreading : ISolutionCoverageThreading
{
}
