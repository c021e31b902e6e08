// Stands in for the host platform's attribute that marks the class naming the zones an assembly or namespace needs.
using System;

namespace JetBrains.Application.BuildScript.Application.Zones;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
public sealed class ZoneMarkerAttribute : Attribute
{
  public ZoneMarkerAttribute(params Type[] zones) => Zones = zones;

  public Type[] Zones { get; }
}
