// Stands in for the profiler engine's options of the profiling core.
using JetBrains.Profiler.Windows.Signal;

namespace JetBrains.Profiler.Configuration.Options;

public interface ICoreOptions
{
  ControlKind ControlKind { get; set; }
  string RemoteEndPoint { get; set; }
}
