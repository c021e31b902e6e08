// Stand-in for the platform's shared constant predicates.
using System;

namespace JetBrains.Util
{
  public static class JetFunc<T>
  {
    public static readonly Func<T, bool> True = _ => true;

    public static readonly Func<T, bool> False = _ => false;
  }
}
