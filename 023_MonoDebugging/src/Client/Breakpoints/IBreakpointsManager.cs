using System.Collections.Generic;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// The session's break events: breakpoints and catchpoints the user set.
  /// </summary>
  public interface IBreakpointsManager
  {
    IEnumerable<BreakEvent> BreakEvents { get; }
  }
}
