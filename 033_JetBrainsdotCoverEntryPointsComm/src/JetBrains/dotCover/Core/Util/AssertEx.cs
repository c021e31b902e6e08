// Argument checks of the coverage code.
using System;

namespace JetBrains.dotCover.Core.Util
{
  public static class AssertEx
  {
    /// <summary>
    /// Hands the value back, or throws when it is null.
    /// </summary>
    public static T AssertNotNull<T>(this T value, string name) where T : class =>
      value ?? throw new ArgumentNullException(name);
  }
}
