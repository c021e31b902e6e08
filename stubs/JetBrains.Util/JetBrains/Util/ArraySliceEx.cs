// Stands in for the platform's array extension that enumerates a part of an array.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class ArraySliceEx
  {
    public static IEnumerable<T> Slice<T>(this T[] array, int start, int count) => new ArraySegment<T>(array, start, count);
  }
}
