// Stands in for the profiler engine's commands to a measuring core.
namespace JetBrains.ProfilingInstance;

public enum MeasureCoreCommand
{
  Start,
  Detach,
  GetSnapshot,
  Pause,
  Resume,
  Terminate,
  Kill,
  PauseDataCollectionIfPossible
}
