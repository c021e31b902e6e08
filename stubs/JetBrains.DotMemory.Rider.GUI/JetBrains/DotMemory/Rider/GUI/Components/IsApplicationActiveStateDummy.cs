// Stands in for the memory profiler's GUI library: the application's active state in the IDE-hosted UI process.
using JetBrains.Application.UI.Components;

namespace JetBrains.DotMemory.Rider.GUI.Components
{
  /// <summary>The UI process has no window of its own to be active: the IDE's is.</summary>
  public class IsApplicationActiveStateDummy : IIsApplicationActiveState
  {
  }
}
