// Stands in for the utility library's factory of pairs.

namespace JetBrains.Util;

public static class Pair
{
  public static Pair<TFirst, TSecond> Of<TFirst, TSecond>(TFirst first, TSecond second) => new(first, second);
}
