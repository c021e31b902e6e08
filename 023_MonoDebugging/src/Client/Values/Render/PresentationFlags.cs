using System;

namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// How a value's presentation came out.
  /// </summary>
  [Flags]
  public enum PresentationFlags
  {
    Success = 0,
    Error = 1 << 0,
    /// <summary>Evaluating the value threw in the debuggee.</summary>
    Exception = 1 << 1,
    NullObject = 1 << 2,
    Array = 1 << 3,
    /// <summary>The value may have changed; it can be evaluated again.</summary>
    Refresh = 1 << 4,
  }
}
