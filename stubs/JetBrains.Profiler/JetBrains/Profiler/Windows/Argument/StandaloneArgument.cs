// Stands in for the profiler engine's argument for starting a a standalone application.
using JetBrains.Profiler.Configuration.Argument;

namespace JetBrains.Profiler.Windows.Argument;

public class StandaloneArgument : IArgument
{
  public string FileName { get; set; }
  public string Arguments { get; set; }
  public string WorkingDirectory { get; set; }
  public bool CreateNoWindow { get; set; }
  public bool ProfileChildProcesses { get; set; }
  public ScopeArgument Scope { get; set; }
  public ClrEngine ClrEngine { get; set; }

  public IArgument Clone() => (IArgument) MemberwiseClone();
}
