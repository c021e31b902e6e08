// Stand-in for the platform's shared empty read-only list.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EmptyList<T>
  {
    public static IReadOnlyList<T> Instance { get; } = Array.Empty<T>();

    public static IList<T> InstanceList { get; } = Array.Empty<T>();
    public static IReadOnlyList<T> ReadOnly => Instance;
    public static IReadOnlyCollection<T> Collection => Instance;
  }
}
