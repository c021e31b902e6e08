// Runs a test process under the coverage profiler and cleans up after the run.
using System.Diagnostics;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage
{
  public interface IUnitTestProcessWrapper
  {
    IPreparedProcess WrapForCoverageAnalysis(IUnitTestRun run, ProcessStartInfo startInfo, bool continuousTestingIsOn);

    void Cleanup(IUnitTestRun run);
  }
}
