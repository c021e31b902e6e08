using BeatyBit.Armature.Core;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.UI.Components;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Model.Interface;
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

  /// <summary>The profiler's global scope in this process, over the platform's components.</summary>
  public class RiderGlobalScope(Lifetime lifetime, IComponentContainer shell, IStandaloneDotMemory dotMemory, IGuiScope guiScope)
    : StandaloneGlobalScope(lifetime, shell, dotMemory, guiScope);

  /// <summary>Shutting the profiler down shuts the process down.</summary>
  public class DotMemoryShutdown(ApplicationShutdownRequests shutdownRequests) : IStandaloneDotMemory
  {
    public void Shutdown() => shutdownRequests.ShutdownRequested(ApplicationShutdownRequests.ShutdownErrorStatus.Success);
  }
}

namespace JetBrains.DotMemory.Rider.GUI.Components
{
  /// <summary>The UI process has no window of its own to be active: the IDE's is.</summary>
  public class IsApplicationActiveStateDummy : IIsApplicationActiveState
  {
  }

  /// <summary>Probe states are shown by the IDE as they are.</summary>
  public class RiderProbeStateTransform : IProbeStateTransform
  {
  }

  /// <summary>The runnable projects of the IDE's solution, which snapshots can be filtered by.</summary>
  public class RunnableSolutionProjects
  {
  }

  /// <summary>Filters snapshots by the solution's runnable projects while the switch is on.</summary>
  public class SnapshotBySolutionFilterFactory(IDataController<bool> filterBySolution, RunnableSolutionProjects projects) : ISnapshotFilterFactory
  {
    public IDataController<bool> FilterBySolution { get; } = filterBySolution;

    public RunnableSolutionProjects Projects { get; } = projects;
  }
}

namespace JetBrains.DotMemory.Rider.GUI.Views
{
  /// <summary>Controls are shown in the IDE's tool windows.</summary>
  public class RiderControlViewer : ControlViewer
  {
  }
}
