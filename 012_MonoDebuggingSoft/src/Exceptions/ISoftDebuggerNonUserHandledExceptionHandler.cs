using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Exceptions
{
  /// <summary>A session component that may let the runtime run on past an exception that code other than the user's catches.</summary>
  public interface ISoftDebuggerNonUserHandledExceptionHandler
  {
    bool ShouldContinueOnException(ObjectMirror exception);
  }
}
