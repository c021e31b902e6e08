using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// An engine's receiver of the runtime's events, as the engine-neutral components see it.
  /// </summary>
  public interface IRuntimeEventsManager
  {
    /// <summary>Fires once the debuggee's runtime has started and its first assemblies are known.</summary>
    ISignal<Unit> ProcessStarted { get; }
  }
}
