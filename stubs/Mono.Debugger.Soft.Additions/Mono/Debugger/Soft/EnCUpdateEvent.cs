// Stand-in for the soft debugger client library's event of a hot-reload delta applied to a module, which Debian's library (and its runtime) doesn't have: no such event arrives.
namespace Mono.Debugger.Soft
{
  public interface EnCUpdateEvent
  {
    ModuleMirror Module { get; }
  }
}
