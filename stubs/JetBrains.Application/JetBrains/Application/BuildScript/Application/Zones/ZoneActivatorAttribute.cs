// Stands in for the host platform's attribute that marks a class turning zones on.
using System;

namespace JetBrains.Application.BuildScript.Application.Zones;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ZoneActivatorAttribute : Attribute
{
}
