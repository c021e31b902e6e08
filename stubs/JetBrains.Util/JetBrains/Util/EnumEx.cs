// Stand-in for the platform's flag enum helper.
using System;

namespace JetBrains.Util
{
  public static class EnumEx
  {
    /// <summary>True when every bit of <paramref name="flag"/> is set in <paramref name="value"/>.</summary>
    public static bool Has<T>(this Enum value, T flag) where T : Enum => value.HasFlag(flag);

    /// <summary>True when any of the flags is set in <paramref name="value"/>.</summary>
    public static bool HasAny<T>(this Enum value, params T[] flags) where T : Enum => Array.Exists(flags, f => value.HasFlag(f));
    public static T[] GetValues<T>() where T : struct, Enum => (T[]) Enum.GetValues(typeof(T));
  }
}
