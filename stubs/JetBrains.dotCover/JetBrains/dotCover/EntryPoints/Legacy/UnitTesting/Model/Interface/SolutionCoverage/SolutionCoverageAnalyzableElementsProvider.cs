// Stands in for the coverage engine's tests whose coverage can be analysed: all here.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageAnalyzableElementsProvider : ISolutionCoverageAnalyzableElementsProvider
{
}
