// Stands in for the host platform's attribute that marks an application-wide component.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.Application;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ShellComponentAttribute : Attribute
{
  public ShellComponentAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
