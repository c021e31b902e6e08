// Stands in for the coverage engine's events of solution coverage.
namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageEvents
{
}
