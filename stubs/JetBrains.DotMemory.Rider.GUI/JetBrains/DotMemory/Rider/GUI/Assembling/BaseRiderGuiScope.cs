// Stands in for the memory profiler's GUI library: the base of the IDE-hosted profiler's UI scope.
using BeatyBit.Armature.Core;
using JetBrains.Application.Components;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DataFlow;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.Lifetimes;

namespace JetBrains.DotMemory.Rider.GUI.Assembling
{
  /// <summary>The UI services of the profiler hosted in the IDE, registered into the profiler's global, workspace and probing scopes.</summary>
  public abstract class BaseRiderGuiScope : IGuiScope
  {
    public void RegisterGlobalScopeHomeServices(Lifetime homeLifetime, IFactory factory, IComponentContainer shellComponentContainer, Builder builder) =>
      RegisterGlobalScopeHomeServicesInternal(homeLifetime, factory, shellComponentContainer, builder);

    protected abstract void RegisterGlobalScopeHomeServicesInternal(Lifetime homeLifetime, IFactory factory, IComponentContainer shellComponentContainer, Builder builder);

    public abstract void RegisterWorkspaceScopeUiServices(Lifetime guiLifetime, IFactory factory,
      IReadonlyCollectionEvents<IProfilingSessionScope> profilingSessionScopes, Builder builder);

    public abstract void RegisterProbingScopeUiServices(Lifetime probingLifetime, IFactory factory, Builder builder);
  }
}
