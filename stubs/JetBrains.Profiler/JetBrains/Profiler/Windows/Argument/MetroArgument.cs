// Stands in for the profiler engine's argument for profiling a Windows Store application.
using JetBrains.Profiler.Configuration.Argument;

namespace JetBrains.Profiler.Windows.Argument;

public class MetroArgument : IArgument
{
  public string PackageFullName { get; set; }
  public string AppUserModelId { get; set; }

  public IArgument Clone() => (IArgument) MemberwiseClone();
}
