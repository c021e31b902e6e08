/*
 * Adds the folder where unit-test coverage data is kept to the current solution's diagnostics
 * model as a special path of kind directory. This happens once, when the solution component is
 * created.
 */
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Features.ProjectModelFeatures;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Diagnostics
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  class RiderDotCoverSpecialPathsProvider
  {
    /// <summary>
    /// This title is both the map key and the entry's own id, so the two always match.
    /// </summary>
    private const string UnitTestsCoverageDirTitle = "UnitTestsCoverageDir";

    public RiderDotCoverSpecialPathsProvider(SolutionModel solutionModel, ISolutionCoverageDataLocationProvider solutionCoverageDataLocationProvider)
    {
      var diagnostics = solutionModel.GetCurrentSolution().GetDiagnosticsModel();

      // Setting by key replaces any entry already stored under this title instead of adding a
      // second one.
      diagnostics.SpecialPaths[UnitTestsCoverageDirTitle] = new RdSpecialPath(UnitTestsCoverageDirTitle, "Unit Tests Coverage directory", solutionCoverageDataLocationProvider.GetDirectory().ToString(), RdSpecialPathKind.Directory);
    }
  }
}
