// Stands in for the IDE's attribute that marks a component living as long as an open solution.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.ProjectModel;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SolutionComponentAttribute : Attribute
{
  public SolutionComponentAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
