// Stands in for the profiler engine's argument for profiling a IIS-hosted web application.
using JetBrains.Profiler.Configuration.Argument;

namespace JetBrains.Profiler.Windows.Argument;

public class IISArgument : IArgument
{
  public IArgument Clone() => (IArgument) MemberwiseClone();
}
