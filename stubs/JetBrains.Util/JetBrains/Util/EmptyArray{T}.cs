// Stand-in for the platform's shared empty array of one element type.
using System;

namespace JetBrains.Util
{
  public static class EmptyArray<T>
  {
    public static readonly T[] Instance = Array.Empty<T>();
  }
}
