// Stands in for the coverage engine's tracker of tests that have no coverage yet.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageMissingCoverageInfoTracker
{
}
