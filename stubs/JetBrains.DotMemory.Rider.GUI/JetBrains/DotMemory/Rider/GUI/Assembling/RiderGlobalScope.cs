// Stands in for the memory profiler's GUI library: the profiler's global scope in the IDE-hosted UI process.
using JetBrains.Application.Components;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Rider.GUI.Assembling
{
  /// <summary>The profiler's global scope in this process, over the platform's components.</summary>
  public class RiderGlobalScope(Lifetime lifetime, IComponentContainer shell, IStandaloneDotMemory dotMemory, IGuiScope guiScope)
    : StandaloneGlobalScope(lifetime, shell, dotMemory, guiScope);
}
