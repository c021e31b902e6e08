/*
 * Session component whose OnStart hook does nothing unless a subclass overrides it.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.HotReload;

[DebuggerSessionComponent]
public class HotReloadOperations
{
    public virtual void OnStart(int id)
    {
    }
}
