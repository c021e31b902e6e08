// Stands in for the profiler engine's sender of commands to the connected measuring cores; a command waits until a core connects.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;

namespace JetBrains.ProfilingInstance;

public class MeasureProfilerCoresController : ICustomProfilingViewer
{
  private readonly List<IMeasureCoreHostProfile> myCores = new();
  private readonly List<(MeasureCoreCommand Command, Func<IReadOnlyList<IMeasureCoreHostProfile>, IEnumerable<IMeasureCoreHostProfile>> Select)> myQueue = new();

  public void BeforeProfilingStarted(Lifetime profilerLifetime, IHostProfileSubscription hostProfileSubscription) =>
    hostProfileSubscription.Connections.ForEachItemFreeThreaded(profilerLifetime, (coreLifetime, core) =>
    {
      if (core is not IMeasureCoreHostProfile measure) return;
      lock (myCores) myCores.Add(measure);
      coreLifetime.OnTermination(() => { lock (myCores) myCores.Remove(measure); });
      Flush();
    });

  public void ExecuteOrQueueCommand(MeasureCoreCommand command) => ExecuteOrQueueCommand(command, cores => cores);

  public void ExecuteOrQueueCommand(MeasureCoreCommand command, Func<IReadOnlyList<IMeasureCoreHostProfile>, IEnumerable<IMeasureCoreHostProfile>> select)
  {
    lock (myCores) myQueue.Add((command, select));
    Flush();
  }

  private void Flush()
  {
    List<(MeasureCoreCommand Command, Func<IReadOnlyList<IMeasureCoreHostProfile>, IEnumerable<IMeasureCoreHostProfile>> Select)> queue;
    IReadOnlyList<IMeasureCoreHostProfile> cores;
    lock (myCores)
    {
      if (myCores.Count == 0) return;
      queue = myQueue.ToList();
      myQueue.Clear();
      cores = myCores.ToList();
    }
    foreach (var (command, select) in queue)
    foreach (var core in select(cores).ToList())
      core.Execute(command);
  }
}
