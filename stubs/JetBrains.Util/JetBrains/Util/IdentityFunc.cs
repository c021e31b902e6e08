// Stands in for the platform's shared identity function.
using System;

namespace JetBrains.Util
{
  public static class IdentityFunc<T>
  {
    public static readonly Func<T, T> Instance = value => value;
  }
}
