// Stands in for the host platform's mark of the creation requirement that components deriving from a type share.
using System;

namespace JetBrains.Application.Parts;

[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = true)]
public class DerivedComponentsInstantiationRequirementAttribute : Attribute
{
  public DerivedComponentsInstantiationRequirementAttribute(InstantiationRequirement requirement) => Requirement = requirement;

  public InstantiationRequirement Requirement { get; }
}
