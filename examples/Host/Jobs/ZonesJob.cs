// Plays the IDE's component host for the plug-ins: turns on the IDE's zones, lets the plug-ins' activators turn on theirs, creates the components those zones allow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Env;
using JetBrains.ReSharper.Daemon.Syntax;
using JetBrains.ReSharper.Plugins.Json;
using JetBrains.ReSharper.Psi;
using JetBrains.Rider.Backend.Env;

namespace Host.Jobs
{
  /// <summary>
  /// A host job named zones that builds the plug-ins' components twice, once with no IDE zones and
  /// once with four. For each pass it prints the zones that end up active and what was created.
  /// </summary>
  public class ZonesJob : IHostJob
  {
    /// <summary>
    /// The assemblies scanned for components in Start; every catalog built here uses all of them,
    /// whatever zones are on.
    /// </summary>
    public static readonly Assembly[] PlugIns =
    {
      typeof(JetBrains.Rider.Plugins.Verse.ZoneMarker).Assembly,
      typeof(JetBrains.ReSharper.Plugins.Json.Rider.ZoneMarker).Assembly,
      typeof(JetBrains.DPA.Ide.RiderActivator.BuildScript.DPAInRiderProduct).Assembly,
      typeof(JetBrains.Rider.Product.BuildScript.RiderActivatorForBuild).Assembly,
    };

    public string Name => "zones";

    public string Usage => ": the plug-ins' components created with none, then all, of the IDE's zones on";

    public int Run(string[] args)
    {
      foreach (var zones in new[] { Array.Empty<Type>(), new[] { typeof(IRiderFeatureZone), typeof(IRiderBackendFeatureEnvironmentZone), typeof(ILanguageJsonNewZone), typeof(IReSharperHostNetFeatureZone) } })
      {
        // Disposing the definition at the end of each pass terminates its lifetime, which both
        // containers of that pass are built on.
        using var definition = new LifetimeDefinition();
        var (catalog, shell, solution) = Start(definition.Lifetime, zones);
        Console.WriteLine($"IDE zones: [{string.Join(", ", zones.Select(z => z.Name))}] -> active: [{string.Join(", ", catalog.ActiveZones.Select(z => z.Name))}]");
        foreach (var component in solution.GetComponents<object>().Where(c => c is not ComponentContainer))
          Console.WriteLine($"  created {component.GetType().FullName}");
        // A null from CreateProcess, called here with null arguments, is printed as no colouring
        // stage.
        foreach (var manager in shell.GetComponents<SyntaxHighlightingManager>())
          Console.WriteLine($"  {manager.GetType().Name}.CreateProcess -> {manager.CreateProcess(null, null, null)?.ToString() ?? "null (no colouring stage)"}");
      }
      return 0;
    }

    /// <summary>The shell's container with the shell and language components, and an open solution's with the solution components.</summary>
    public static (ComponentCatalog, ComponentContainer, HostSolution) Start(Lifetime lifetime, IEnumerable<Type> ideZones)
    {
      var catalog = new ComponentCatalog(PlugIns, ideZones.ToArray());
      // Shell and language components go into one container, which is composed before HostSolution
      // is created from it. The solution components are then registered on the solution and
      // composed.
      var shell = new ComponentContainer(lifetime)
        .Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)))
        .Register(catalog.ComponentsMarkedWith(typeof(LanguageAttribute))).Compose();
      var solution = new HostSolution(lifetime, shell);
      solution.Register(catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute))).Compose();
      return (catalog, shell, solution);
    }
  }
}
