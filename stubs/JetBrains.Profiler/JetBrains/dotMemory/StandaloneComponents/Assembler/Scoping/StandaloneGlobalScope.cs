// Stands in for the memory profiler's global scope: a DI container over the platform's components, with the profiler's global services and what its GUI scope registers.
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Application.Components;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.dotMemory.Presentation.Standalone.ProfilingSession.Workspace;
using JetBrains.Lifetimes;
using JetBrains.Profiler;

namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public class StandaloneGlobalScope
  {
    private readonly IComponentContainer myShell;

    public StandaloneGlobalScope(Lifetime lifetime, IComponentContainer shell, IStandaloneDotMemory dotMemory, IGuiScope guiScope)
    {
      myShell = shell;
      Builder = new Builder("Global", new[] { BuildStage.Cache, BuildStage.Create });
      Builder.Treat<Lifetime>().AsInstance(lifetime);
      Builder.Treat<IStandaloneDotMemory>().AsInstance(dotMemory);
      Builder.Treat<IHostManager>().AsInstance(new LocalHostManager());
      Builder.Treat<IDataController<WithCatch<WorkspaceOrigin>>>().AsInstance(DataProviders.Create<WithCatch<WorkspaceOrigin>>(null));
      Builder.Treat<IAppBrowserScopeFactory>().AsInstance(new AppBrowserScopeFactory(Builder));
      guiScope.RegisterGlobalScopeHomeServices(lifetime, new BuilderFactory(Builder), shell, Builder);
    }

    public Builder Builder { get; }

    /// <summary>What the scope registers, else the platform's component of that type.</summary>
    public T Create<T>() => Builder.TryBuild(typeof(T), null, out var unit) ? (T)unit : (T)((ComponentContainer)myShell).TryResolve(typeof(T));

    /// <summary>The profiler's services that run on their own; this stand-in has none.</summary>
    public void RunActiveServices()
    {
    }

    private sealed class LocalHostManager : IHostManager
    {
    }

    private sealed class BuilderFactory(Builder builder) : IFactory
    {
      public T Create<T>() => builder.Build<T>();
    }

    private sealed class AppBrowserScopeFactory(Builder builder) : IAppBrowserScopeFactory
    {
      public T Create<T>() => builder.TryBuild(typeof(T), null, out var unit) ? (T)unit : (T)builder.Construct(typeof(T), null);
    }
  }
}
