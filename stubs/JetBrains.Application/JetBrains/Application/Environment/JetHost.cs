// Stands in for the host platform's description of a product host: its assemblies, zones, ready services and UI engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment.HostParameters;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Environment;

public sealed class JetHost
{
  public static JetHost New => new();

  public List<Assembly> Assemblies { get; } = new();

  public List<Type> Zones { get; } = new();

  /// <summary>Services handed to the components as they are.</summary>
  public List<Func<object>> Services { get; } = new();

  public HostInfo HostInfo { get; private set; }

  /// <summary>Sets the UI engine up, runs the given start on its UI thread and runs it until the lifetime ends.</summary>
  public Action<Lifetime, Action> Engine { get; set; } = (_, start) => start();

  public JetHost OnPackagesInFlatFolderOfAssembly(Assembly assembly, Assembly secondAssembly)
  {
    Assemblies.Add(assembly);
    if (secondAssembly != null) Assemblies.Add(secondAssembly);
    return this;
  }

  public JetHost Hosted(HostInfo hostInfo, LogSubconfiguration logSubconfiguration)
  {
    HostInfo = hostInfo;
    return this;
  }

  public JetHost InEnvironmentZone<TZone>()
  {
    Zones.Add(typeof(TZone));
    return this;
  }

  public JetHost CustomAdd(CustomComponentHostMixin mixin)
  {
    Services.Add(mixin.Create);
    return this;
  }
}
