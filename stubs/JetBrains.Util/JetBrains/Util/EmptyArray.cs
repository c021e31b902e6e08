// Stand-in for the platform's shared empty array helper.
using System;

namespace JetBrains.Util
{
  public static class EmptyArray
  {
    public static T[] GetInstance<T>() => Array.Empty<T>();
  }
}
