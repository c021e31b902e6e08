// Stands in for the lifetimes library's helper that changes a lifetime (its id) in place and hands it back.
using System;

namespace JetBrains.Lifetimes
{
  public static class LifetimeWithEx
  {
    public static Lifetime With(this Lifetime lifetime, Action<Lifetime> change)
    {
      change(lifetime);
      return lifetime;
    }
  }
}
