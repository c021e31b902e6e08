// Stands in for the host platform's kinds of primary-thread guard.

namespace JetBrains.Threading;

public enum Rgc
{
  Guarded,
  Invisible,
  Invalidation,
  Invariant
}
