// Stands in for the platform utilities' array membership test.
using System;

namespace JetBrains.Util
{
  public static class ArrayContainsEx
  {
    public static bool Contains<T>(this T[] array, T value) => Array.IndexOf(array, value) >= 0;
  }
}
