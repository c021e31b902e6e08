// Stands in for the host build engine's mark on a build step's parameter that takes artifacts, optionally only those under a tag.
using System;

namespace JetBrains.Build;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ArtifactConsumerAttribute : Attribute
{
  public string? Tag { get; set; }
}
