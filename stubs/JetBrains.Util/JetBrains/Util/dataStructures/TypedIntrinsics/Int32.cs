// Stands in for the platform's integer typed by what it counts (lines, columns).
using System;

namespace JetBrains.Util.dataStructures.TypedIntrinsics;

public readonly record struct Int32<T>(int Value) : IComparable<Int32<T>>
{
  public static readonly Int32<T> O = new(0);

  public int CompareTo(Int32<T> other) => Value.CompareTo(other.Value);

  public static Int32<T> operator ++(Int32<T> x) => new(x.Value + 1);

  public static Int32<T> operator -(Int32<T> x, Int32<T> y) => new(x.Value - y.Value);

  public Int32<T> Plus1() => new(Value + 1);

  public static bool operator <(Int32<T> x, Int32<T> y) => x.Value < y.Value;

  public static bool operator >(Int32<T> x, Int32<T> y) => x.Value > y.Value;

  public static bool operator <=(Int32<T> x, Int32<T> y) => x.Value <= y.Value;

  public static bool operator >=(Int32<T> x, Int32<T> y) => x.Value >= y.Value;

  public static explicit operator int(Int32<T> x) => x.Value;

  public static explicit operator Int32<T>(int x) => new(x);

  public override string ToString() => Value.ToString();
}
