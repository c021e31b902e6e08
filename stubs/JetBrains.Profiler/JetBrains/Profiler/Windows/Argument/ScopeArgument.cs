// Stands in for the profiler engine's filter of which child processes are profiled.
namespace JetBrains.Profiler.Windows.Argument;

public class ScopeArgument
{
  public string[] ProcessNameFilters { get; set; }
}
