// Stands in for the profiler engine's kind of control over when data collection starts.
namespace JetBrains.Profiler.Windows.Signal;

public enum ControlKind
{
  Inactive,
  Api,
  Remote
}
