/*
 * Builds an Autofac container from the assemblies that MarkedAssembliesProvider picks and checks
 * how components get registered. TestGlobalComponent is marked global and counts its Initialize
 * calls. TestEngineComponent is marked for TestDebuggerType only: it takes the searcher in its
 * constructor and the global component through an Injected property. The test resolves from the
 * root container, then from one session scope for each debugger type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Debugger.Common.ManagedSymbols;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Autofac.AssembliesProviders;
using Mono.Debugging.Symbols;

namespace Mono.Debugging.Tests
{
  public class TestDebuggerType : DebuggerType
  {
    /// <summary>
    /// Passed to SessionComponentsModule, so the components marked with this type get registered in
    /// that session scope.
    /// </summary>
    public static readonly TestDebuggerType Instance = new TestDebuggerType();
  }

  [DebuggerGlobalComponent]
  public class TestGlobalComponent : IInitializable
  {
    /// <summary>
    /// The test expects 1 after two resolves, so the container calls Initialize once on the single
    /// shared instance.
    /// </summary>
    public int Initialized;
    public void Initialize() => Initialized++;
  }

  [DebuggerSessionComponent(typeof(TestDebuggerType))]
  public class TestEngineComponent
  {
    public TestEngineComponent(IPdbSearcher searcher) => Searcher = searcher;
    public IPdbSearcher Searcher { get; }
    /// <summary>
    /// Filled by property injection after construction. The test expects the root's global instance
    /// here, not a per-session one.
    /// </summary>
    [Injected] public TestGlobalComponent Global { get; set; }
  }

  public class ComponentsTests
  {
    private static ISet<Assembly> Assemblies() =>
      new MarkedAssembliesProvider(typeof(ComponentsTests).Assembly, Logger.GetLogger<ComponentsTests>()).GetAssemblies();

    private static IContainer Build(ISet<Assembly> assemblies)
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(new GlobalComponentsModule(assemblies));
      return builder.Build();
    }

    [Fact]
    public void MarkedAssembliesGiveGlobalOnceAndSessionComponentsOfTheirDebuggerOnly()
    {
      var assemblies = Assemblies();
      // Only the product assembly and this test assembly are expected; their names are sorted so
      // the comparison does not depend on set order.
      Assert.Equal(new[] { "Mono.Debugging", "Mono.Debugging.Tests" }, assemblies.Select(a => a.GetName().Name).OrderBy(n => n));
      using var container = Build(assemblies);
      var global = container.Resolve<TestGlobalComponent>();
      Assert.Same(global, container.Resolve<TestGlobalComponent>());
      Assert.Equal(1, global.Initialized);

      using (var anySession = container.BeginLifetimeScope(b => b.RegisterModule(new SessionComponentsModule(DebuggerType.AnyDebugger, assemblies))))
      {
        // A scope for AnyDebugger leaves out TestEngineComponent, which is marked for
        // TestDebuggerType, but still has the default IPdbSearcher.
        Assert.False(anySession.IsRegistered<TestEngineComponent>());
        Assert.IsType<PdbSearcher>(anySession.Resolve<IPdbSearcher>());
      }

      using var session = container.BeginLifetimeScope(b => b.RegisterModule(new SessionComponentsModule(TestDebuggerType.Instance, assemblies)));
      var component = session.Resolve<TestEngineComponent>();
      // Session components are shared within their scope, so resolving twice gives the same
      // object, and its constructor got the scope's own searcher.
      Assert.Same(component, session.Resolve<TestEngineComponent>());
      Assert.Same(session.Resolve<IPdbSearcher>(), component.Searcher);
      Assert.Same(global, component.Global);
    }
  }
}
