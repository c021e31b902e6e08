// Stands in for the host platform's runner of a product host: creates the environment and shell components of the host's zones on the UI engine and runs until shutdown is requested.
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Environment.RunsProducts;
using JetBrains.Application.Hosting;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Environment;

public static class JetHostItems
{
  public static void CreateAndRun(JetHost host)
  {
    using var lifetimeDefinition = new LifetimeDefinition();
    var lifetime = lifetimeDefinition.Lifetime;
    host.Engine(lifetime, () =>
    {
      var catalog = new ComponentCatalog(host.Assemblies.Append(typeof(JetHost).Assembly), host.Zones.ToArray());
      var container = new ComponentContainer(lifetime);
      container.Register(new ApplicationShutdownRequests(lifetimeDefinition)).Register(new DataContexts())
        .Register(new ProductConfigurations()).Register(new ProductCommandLine(System.Environment.GetCommandLineArgs()))
        .Register(JetBrains.Util.Logging.Logger.GetLogger(host.HostInfo?.ProductName ?? "Host"));
      foreach (var service in host.Services) container.Register(service());
      container.Register(catalog.ComponentsMarkedWith(typeof(EnvironmentComponentAttribute)))
        .Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute))).Compose();
    });
  }
}
