// Stands in for the utility library's helper that changes an object in place and hands it back.
using System;

namespace JetBrains.Util.Special;

public static class WithEx
{
  public static T With<T>(this T value, Action<T> change)
  {
    change(value);
    return value;
  }
}
