// Addition to the soft debugger client library: the kind of a void method's result, which Debian's build doesn't have (its Value can't be derived from outside, so no value is of this kind there).
namespace Mono.Debugger.Soft
{
  public interface VoidValue
  {
  }
}
