// Stands in for the platform's factory of equality comparers made of two functions.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.Collections;

public static class EqualityComparer
{
  public static IEqualityComparer<T> Create<T>(Func<T, T, bool> equals, Func<T, int> getHashCode) => new FuncComparer<T>(equals, getHashCode);

  private sealed class FuncComparer<T>(Func<T, T, bool> equals, Func<T, int> getHashCode) : IEqualityComparer<T>
  {
    public bool Equals(T x, T y) => equals(x, y);

    public int GetHashCode(T obj) => getHashCode(obj);
  }
}
