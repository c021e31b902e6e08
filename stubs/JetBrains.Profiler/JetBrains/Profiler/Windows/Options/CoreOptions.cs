// Stands in for the profiler engine's options of the profiling core.
using JetBrains.Profiler.Configuration.Options;
using JetBrains.Profiler.Windows.Signal;

namespace JetBrains.Profiler.Windows.Options;

public class CoreOptions : ICoreOptions
{
  public ControlKind ControlKind { get; set; }
  public string RemoteEndPoint { get; set; }
  public KeyValueItem[] AdditionalEnvironmentVariables { get; set; }
  public ChainCoreInfo ChainProfiler { get; set; }
}
