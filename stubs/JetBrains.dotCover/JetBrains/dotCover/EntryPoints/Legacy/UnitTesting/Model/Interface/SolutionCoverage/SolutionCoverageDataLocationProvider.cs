// Stands in for the coverage engine's folder of the solution's coverage data: under the temporary folder.
using System.IO;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageDataLocationProvider : ISolutionCoverageDataLocationProvider
{
  public FileSystemPath GetDirectory() => FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "UnitTestsCoverage"));
}
