// Stands in for the coverage profiler that instruments a test process, a device: a plain stand-in that starts the process with the profiler's environment set and measures nothing.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;

/// <summary>
/// Each run gets a new snapshot path in the temporary folder, passed to the process in
/// COVERAGE_SNAPSHOT. Cleanup deletes that file if it exists and forgets the run.
/// </summary>
[SolutionComponent]
public class CoverageProfilerProcessWrapper : IUnitTestProcessWrapper
{
  public const string ProfilerClsid = "{9F8F8B2B-6D4B-4C2A-9E0B-5C1D2E3F4A5B}";

  private readonly Dictionary<IUnitTestRun, string> mySnapshots = new();

  public IPreparedProcess WrapForCoverageAnalysis(IUnitTestRun run, ProcessStartInfo startInfo, bool continuousTestingIsOn)
  {
    var snapshot = Path.Combine(Path.GetTempPath(), $"coverage-{System.Guid.NewGuid():N}.snapshot");
    mySnapshots[run] = snapshot;
    startInfo.Environment["CORECLR_ENABLE_PROFILING"] = "1";
    startInfo.Environment["CORECLR_PROFILER"] = ProfilerClsid;
    startInfo.Environment["COVERAGE_SNAPSHOT"] = snapshot;
    startInfo.Environment["COVERAGE_CONTINUOUS_TESTING"] = continuousTestingIsOn ? "1" : "0";
    return new PreparedProcess(startInfo);
  }

  public void Cleanup(IUnitTestRun run)
  {
    if (mySnapshots.Remove(run, out var snapshot) && File.Exists(snapshot)) File.Delete(snapshot);
  }

  private sealed class PreparedProcess : IPreparedProcess
  {
    public PreparedProcess(ProcessStartInfo startInfo) => StartInfo = startInfo;

    public ProcessStartInfo StartInfo { get; }

    public Process Start() => Process.Start(StartInfo)!;
  }
}
