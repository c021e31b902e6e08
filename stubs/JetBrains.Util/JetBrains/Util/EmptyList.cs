// Stand-in for the platform's shared empty read-only list.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EmptyList<T>
  {
    // An array, so that it serves as any kind of read-only list or collection.
    public static T[] Instance { get; } = Array.Empty<T>();

    public static IList<T> InstanceList { get; } = Array.Empty<T>();
    public static IReadOnlyList<T> ReadOnly => Instance;
    public static IReadOnlyCollection<T> Collection => Instance;
    public static IEnumerable<T> Enumerable => Instance;
  }
}
