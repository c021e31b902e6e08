// Stands in for the host build script's attribute that marks a class as an artifact build steps hand each other, with how many of it a build has.
using System;

namespace JetBrains.Build;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BuildArtifactAttribute : Attribute
{
  public BuildArtifactAttribute(Cardinality cardinality = Cardinality.Multiple) => Cardinality = cardinality;

  public Cardinality Cardinality { get; }
}
