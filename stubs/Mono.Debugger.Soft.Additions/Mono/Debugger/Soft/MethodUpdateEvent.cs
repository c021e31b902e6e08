// Stand-in for the soft debugger client library's event of a method body replaced by hot reload, which Debian's library (and its runtime) doesn't have: no such event arrives.
namespace Mono.Debugger.Soft
{
  public interface MethodUpdateEvent
  {
    MethodMirror Method { get; }
  }
}
