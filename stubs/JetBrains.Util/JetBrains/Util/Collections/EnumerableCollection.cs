// Stands in for the platform's shared empty sequence of a type.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.Collections
{
  public static class EnumerableCollection<T>
  {
    public static readonly IEnumerable<T> Empty = Array.Empty<T>();
  }
}
