// Stand-in for the platform's enum helpers: flags and the list of values.
using System;

namespace JetBrains.Util
{
  public static class EnumEx
  {
    /// <summary>True when every bit of <paramref name="flag"/> is set in <paramref name="value"/>.</summary>
    public static bool Has<T>(this Enum value, T flag) where T : Enum => value.HasFlag(flag);

    public static T[] GetValues<T>() where T : struct, Enum => Enum.GetValues<T>();
  }
}
