// Stands in for the profiler libraries' progress of a long computation: percent done and state, set by the computation.
namespace JetBrains.Common.Util.DataPipes;

public class AsyncComputationProgress
{
  public IAsyncDataController<double> Value { get; } = new AsyncDataController<double>(0);

  public IAsyncDataController<AsyncComputationState> State { get; } = new AsyncDataController<AsyncComputationState>(AsyncComputationState.NotStarted);
}
