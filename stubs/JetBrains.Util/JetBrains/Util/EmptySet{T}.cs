// Stand-in for the platform's shared empty read-only set.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace JetBrains.Util
{
  public static class EmptySet<T>
  {
    public static readonly ISet<T> Instance = ImmutableHashSet<T>.Empty;
  }
}
