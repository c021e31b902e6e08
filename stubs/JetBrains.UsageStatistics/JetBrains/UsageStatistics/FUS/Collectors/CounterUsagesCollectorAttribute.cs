// Stands in for the IDE's mark of a counter usages collector: a shell component.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.UsageStatistics.FUS.Collectors;

[AttributeUsage(AttributeTargets.Class)]
public sealed class CounterUsagesCollectorAttribute : Attribute
{
  public CounterUsagesCollectorAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
