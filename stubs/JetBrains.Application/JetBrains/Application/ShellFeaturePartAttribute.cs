// Stands in for the host platform's attribute that marks an application-wide feature part.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.Application;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ShellFeaturePartAttribute : Attribute
{
  public ShellFeaturePartAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
