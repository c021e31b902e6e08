// Stands in for the profiler libraries' description of a snapshot, kept beside its data file as <file>.json.
using System.Collections.Generic;
using JetBrains.Profiler.Configuration;

namespace JetBrains.Common.SnapshotManagement;

public class SnapshotInfo
{
  public string ProcessName { get; set; }
  public List<string> Modules { get; set; } = new();
  public ProfileConfiguration Configuration { get; set; }
  public string ProfilingType { get; set; }

  // The sampled stacks ("thread;outer;inner") and the milliseconds spent in each stack's innermost function.
  public Dictionary<string, double> Stacks { get; set; } = new();
}
