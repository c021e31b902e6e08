// Stands in for the coverage engine's folder of the solution's coverage data.
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageDataLocationProvider
{
  FileSystemPath GetDirectory();
}
