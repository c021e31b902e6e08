// Stands in for the IDE's mark of a class that produces highlightings of the given types.
using System;

namespace JetBrains.ReSharper.Feature.Services.Daemon;

[AttributeUsage(AttributeTargets.Class)]
public sealed class HighlightingSourceAttribute : Attribute
{
  public Type[] HighlightingTypes { get; set; } = Array.Empty<Type>();
}
