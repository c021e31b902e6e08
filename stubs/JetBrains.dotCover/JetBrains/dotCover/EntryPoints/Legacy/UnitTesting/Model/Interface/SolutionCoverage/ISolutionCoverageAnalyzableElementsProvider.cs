// Stands in for the coverage engine's tests whose coverage can be analysed.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageAnalyzableElementsProvider
{
}
