// Stands in for the data-flow library's typed name of a property or signal.
using System;
using JetBrains.Lifetimes;
using JetBrains.Core;

namespace JetBrains.DataFlow;

public sealed class PropertyId<T>
{
  public PropertyId(string name) => Name = name;

  public string Name { get; }

  public static explicit operator PropertyId<T>(string name) => new(name);

  public override string ToString() => Name;
}
