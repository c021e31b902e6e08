// Stands in for the platform's typed key of a value kept by name.

namespace JetBrains.Util;

public sealed class Key<T>
{
  public Key(string name) => Name = name;

  public string Name { get; }

  public override string ToString() => Name;
}
