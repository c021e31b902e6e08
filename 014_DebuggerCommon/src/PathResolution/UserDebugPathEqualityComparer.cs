using System;
using System.Collections.Generic;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// User paths are equal when their paths are the same string.
  /// </summary>
  public class UserDebugPathEqualityComparer : IEqualityComparer<IUserDebugPath>
  {
    public static IEqualityComparer<IUserDebugPath> Instance { get; } = new UserDebugPathEqualityComparer();

    public bool Equals(IUserDebugPath x, IUserDebugPath y)
    {
      if (ReferenceEquals(x, y)) return true;
      if (x == null || y == null) return false;
      return string.Equals(x.Path, y.Path, StringComparison.Ordinal);
    }

    public int GetHashCode(IUserDebugPath obj) => obj.Path?.GetHashCode() ?? 0;
  }
}
