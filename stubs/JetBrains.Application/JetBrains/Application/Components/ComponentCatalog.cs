// Stands in for the host platform's part catalog: finds the component classes of some assemblies and the zones that are on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Application.BuildScript.Application.Zones;

namespace JetBrains.Application.Components;

public class ComponentCatalog
{
  private readonly Type[] myTypes;
  private readonly List<(string Namespace, Type[] Zones)> myMarkers;
  private readonly HashSet<Type> myActiveZones = new();

  /// <summary>
  /// The host's own zones are on from the start; every zone activator whose namespace's zone markers are
  /// satisfied turns its zones on, until nothing more changes. A zone turns on the zones it requires.
  /// </summary>
  public ComponentCatalog(IEnumerable<Assembly> assemblies, params Type[] hostZones)
  {
    myTypes = assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => t.IsClass).ToArray();
    myMarkers = myTypes.Where(t => t.GetCustomAttributes<ZoneMarkerAttribute>(false).Any(m => m.Zones.Length == 0))
      .Select(t => (t.Namespace ?? "", ZonesOf(t, typeof(IRequire<>)).ToArray()))
      .ToList();
    foreach (var zone in hostZones) Activate(zone);
    var activators = myTypes.Where(t => t.IsDefined(typeof(ZoneActivatorAttribute), false)).ToList();
    for (var changed = true; changed;)
    {
      changed = false;
      foreach (var activator in activators.Where(IsEnabled).ToList())
      {
        activators.Remove(activator);
        foreach (var zone in ZonesOf(activator, typeof(IActivate<>))) changed |= Activate(zone);
      }
    }
  }

  public IReadOnlyCollection<Type> ActiveZones => myActiveZones;

  public bool IsZoneActive(Type zone) => myActiveZones.Any(zone.IsAssignableFrom);

  /// <summary>
  /// True when every zone is on that the type's own [ZoneMarker(zones)] names and that the zone marker classes
  /// ([ZoneMarker] with IRequire) of its namespace and outer namespaces require.
  /// </summary>
  public bool IsEnabled(Type type)
  {
    var ns = type.Namespace ?? "";
    return type.GetCustomAttributes<ZoneMarkerAttribute>(false).SelectMany(m => m.Zones).All(IsZoneActive) && myMarkers.Where(m => m.Namespace.Length == 0 || ns == m.Namespace || ns.StartsWith(m.Namespace + ".", StringComparison.Ordinal))
      .All(m => m.Zones.All(IsZoneActive));
  }

  /// <summary>The classes marked with the attribute (a component attribute) whose zones are on.</summary>
  public IEnumerable<Type> ComponentsMarkedWith(Type attribute) =>
    myTypes.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && t.IsDefined(attribute, false) && IsEnabled(t));

  private bool Activate(Type zone)
  {
    if (!myActiveZones.Add(zone)) return false;
    foreach (var required in ZonesOf(zone, typeof(IRequire<>))) Activate(required);
    return true;
  }

  private static IEnumerable<Type> ZonesOf(Type type, Type marker) =>
    type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == marker).Select(i => i.GetGenericArguments()[0]);
}
