// Stands in for the IDE debugger's model between its host and its worker: whether the Roslyn worker is up for the session.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.DebuggerHostToWorker;

public class DebuggerWorkerToHostModel : RdReflectionBindableBase
{
  public DebuggerWorkerToHostModel() : base(true)
  {
  }

  public RdProperty<bool> RoslynWorkerStarted { get; }
}
