// Stands in for the IDE's debugger host extension point: told of each debugger session with its worker's model.
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.DebuggerHostToWorker;

namespace JetBrains.Debugger.Host;

public interface IDebuggerFeatureHost
{
  void RegisterDebuggerSession(Lifetime debuggerSessionLifetime, long sessionId, DebuggerWorkerToHostModel model);
}
