// Stands in for the profiler engine's states of a measuring core.
namespace JetBrains.Profiler.Profile;

public enum MeasureCoreHostProfileStates
{
  Unknown,
  ApplicationActive,
  CollectProcessCompleted,
  RunningUnderProfilingAPI,
  ProfileeCriticalError
}
