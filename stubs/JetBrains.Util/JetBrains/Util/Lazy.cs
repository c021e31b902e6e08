// Stand-in for the platform's factory of lazily computed values.
using System;

namespace JetBrains.Util
{
  public static class Lazy
  {
    public static Lazy<T> Of<T>(Func<T> factory, bool isThreadSafe) => new Lazy<T>(factory, isThreadSafe);
  }
}
