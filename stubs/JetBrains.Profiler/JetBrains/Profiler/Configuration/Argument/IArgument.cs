// Stands in for the profiler engine's description of what process is profiled and how it starts.
namespace JetBrains.Profiler.Configuration.Argument;

public interface IArgument
{
  IArgument Clone();
}
