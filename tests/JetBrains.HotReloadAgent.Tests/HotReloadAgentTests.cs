/*
 * Checks the hot reload agent in three ways. A job reloads a view with sent XAML and the
 * listener's log is checked. The XAML resource provider tracks loading objects and returns content
 * only after it has been set. The agent factory is refused when it reports an incompatibility.
 */
using System.Collections.Generic;
using System.Reflection;
using Host.Jobs;
using JetBrains.HotReloadAgent;
using JetBrains.HotReloadAgent.Resources;
using JetBrains.Lifetimes;

public class HotReloadAgentTests
{
  [Fact]
  public void AgentConnectsAndReloadsAViewWithTheXamlSent()
  {
    using var definition = new LifetimeDefinition();
    var log = new List<string>();

    // The log callback may be called from other threads, so both writing and reading the list take
    // a lock on it.
    var label = MauiHotReloadJob.Reload(definition.Lifetime, line => { lock (log) log.Add(line); });

    Assert.Equal("Hello from the edited XAML", label);
    lock (log) Assert.Contains(log, line => line.Contains("listener got:") && line.Contains("Reload view of type 'Host.Jobs.MauiSampleView'"));
  }

  [Fact]
  public void ProviderTracksTheLoadingObjectAndAnswersOnlyContentTheIdeSent()
  {
    var view = new object();
    var query = new ResourceLoadingQueryAdapter { AssemblyName = new AssemblyName("App"), ResourcePath = "Views/Page.xaml", Instance = view };
    var id = new ResourceId("App", "Views/Page.xaml");

    // Before any content is set for the resource, the lookup returns null but still records the
    // instance as tracked.
    Assert.Null(XamlResourceProvider.GetResourceAndTrackObject(query));
    Assert.Contains(view, XamlResourceProvider.GetTrackedObjects(id));
    XamlResourceProvider.SetResourceContent(id, "<ContentPage/>");
    Assert.Equal("<ContentPage/>", XamlResourceProvider.GetResourceAndTrackObject(query).ResourceContent);
  }

  [Fact]
  public void AnIncompatibleAppGetsNoAgent()
  {
    // The factory's CheckCompatibility returns a reason string, and Create answers false.
    Assert.False(HotReloadAgent.Create(1, "127.0.0.1", new IncompatibleFactory()));
  }

  private sealed class IncompatibleFactory : IHotReloadProviderFactory
  {
    public string CheckCompatibility() => "old framework";

    public IHotReloadProvider CreateProvider() => throw new System.InvalidOperationException("must not be created");
  }
}
