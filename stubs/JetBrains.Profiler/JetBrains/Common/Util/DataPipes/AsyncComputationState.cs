// Stands in for the profiler libraries' state of a long computation.
namespace JetBrains.Common.Util.DataPipes;

public enum AsyncComputationState
{
  NotStarted,
  Running,
  Completed
}
