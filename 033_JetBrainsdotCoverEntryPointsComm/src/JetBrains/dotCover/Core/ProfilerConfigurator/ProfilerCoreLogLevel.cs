// How much the coverage profiler core logs.
namespace JetBrains.dotCover.Core.ProfilerConfigurator
{
  public enum ProfilerCoreLogLevel
  {
    Off,
    Verbose,
    Trace
  }
}
