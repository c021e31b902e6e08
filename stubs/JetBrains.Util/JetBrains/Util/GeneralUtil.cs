// Stands in for the utility library's general helpers: changes a value in place and hands it back.
using System;

namespace JetBrains.Util;

public static class GeneralUtil
{
  public static T With<T>(T value, Action<T> change)
  {
    change(value);
    return value;
  }
}
