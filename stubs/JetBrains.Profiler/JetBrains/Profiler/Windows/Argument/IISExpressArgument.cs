// Stands in for the profiler engine's argument for profiling a web application under IIS Express.
using JetBrains.Profiler.Configuration.Argument;

namespace JetBrains.Profiler.Windows.Argument;

public class IISExpressArgument : IArgument
{
  public IArgument Clone() => (IArgument) MemberwiseClone();
}
