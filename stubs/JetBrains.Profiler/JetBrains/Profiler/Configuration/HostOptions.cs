// Stands in for the profiler engine's options of the host that runs a profiling session.
namespace JetBrains.Profiler.Configuration;

public class HostOptions
{
  public ReprofileDisableReason ReprofileDisableReason { get; set; }
}
