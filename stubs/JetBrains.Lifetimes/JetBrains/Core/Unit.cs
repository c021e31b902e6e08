// Stands in for the core library's Unit: the one value of a type that carries no data.
using System;

namespace JetBrains.Core
{
  public sealed class Unit : IEquatable<Unit>
  {
    public static readonly Unit Instance = new Unit();

    private Unit()
    {
    }

    public bool Equals(Unit other) => other != null;

    public override bool Equals(object obj) => obj is Unit;

    public override int GetHashCode() => 0;

    public override string ToString() => "<unit>";
  }
}
