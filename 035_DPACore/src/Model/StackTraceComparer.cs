using System.Collections.Generic;

namespace DPA.Core.Model
{
  /// <summary>
  /// Matches stack traces of issues across sessions, where ids differ: the same methods at the same IL offsets,
  /// frame by frame.
  /// </summary>
  public class StackTraceComparer : IEqualityComparer<StackTrace>
  {
    public static readonly StackTraceComparer Instance = new StackTraceComparer();

    public bool Equals(StackTrace x, StackTrace y)
    {
      if (ReferenceEquals(x, y))
        return true;
      if (x == null || y == null || x.StackFrames.Length != y.StackFrames.Length)
        return false;
      for (var i = 0; i < x.StackFrames.Length; i++)
        if (x.StackFrames[i].IlOffset != y.StackFrames[i].IlOffset || !Equals(x.StackFrames[i].Method, y.StackFrames[i].Method))
          return false;
      return true;
    }

    public int GetHashCode(StackTrace stackTrace) => GetMatcherHash(stackTrace);

    public static int GetMatcherHash(StackTrace stackTrace)
    {
      var hash = 0;
      foreach (var frame in stackTrace.StackFrames)
        hash = (hash * 397) ^ (frame.Method?.GetHashCode() ?? 0) ^ frame.IlOffset;
      return hash;
    }
  }
}
