// Stands in for the profiler engine's full configuration of one profiling run.
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configuration.Options;

namespace JetBrains.Profiler.Configuration;

public class ProfileConfiguration
{
  public IInfo Info { get; set; }

  public IArgument Argument { get; set; }

  public ICoreOptions CoreOptions { get; set; }

  public IHostParameters HostParameters { get; set; }
}
