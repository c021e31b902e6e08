using System.Collections.Generic;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Wraps an engine request (a breakpoint or event request) as the key of its break event.
  /// </summary>
  public sealed class DebuggerBreakEvent<TRequest> : IDebuggerBreakEvent
  {
    public DebuggerBreakEvent(TRequest request)
    {
      Request = request;
    }

    public TRequest Request { get; }

    public override bool Equals(object obj) =>
      obj is DebuggerBreakEvent<TRequest> other && EqualityComparer<TRequest>.Default.Equals(Request, other.Request);

    public override int GetHashCode() => Request == null ? 0 : EqualityComparer<TRequest>.Default.GetHashCode(Request);
  }
}
