// Stands in for the memory profiler's tracker of whether a profiler runs, and in which mode.
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public class ProfilerStateTracker
  {
    public IDataController<IProperty<RunningMode>> RunningState { get; } = DataProviders.Create<IProperty<RunningMode>>(null);
  }

  public enum RunningMode
  {
    NotRunning,
    Running
  }
}
