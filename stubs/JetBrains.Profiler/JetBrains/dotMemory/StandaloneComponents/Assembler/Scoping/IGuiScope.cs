// Stands in for the memory profiler's GUI scope: the UI services a host registers into the profiler's scopes.
using BeatyBit.Armature.Core;
using JetBrains.Application.Components;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IGuiScope
  {
    void RegisterGlobalScopeHomeServices(Lifetime homeLifetime, IFactory factory, IComponentContainer shellComponentContainer, Builder builder);
  }
}
