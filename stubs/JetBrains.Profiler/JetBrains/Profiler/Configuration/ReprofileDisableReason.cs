// Stands in for the profiler engine's reason why a finished session can't be profiled again.
namespace JetBrains.Profiler.Configuration;

public enum ReprofileDisableReason
{
  None,
  TestRun
}
