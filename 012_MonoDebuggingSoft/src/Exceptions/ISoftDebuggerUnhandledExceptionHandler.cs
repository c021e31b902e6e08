using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Exceptions
{
  /// <summary>A session component that may let the runtime run on past an exception nothing catches instead of stopping.</summary>
  public interface ISoftDebuggerUnhandledExceptionHandler
  {
    bool ShouldContinueOnException(ObjectMirror exception);
  }
}
