/*
 * Base for breakpoints, keeping the Lifetime given at construction.
 */
using JetBrains.Lifetimes;

namespace Mono.Debugging.Client
{
  public abstract class Breakpoint : BreakEvent
  {
    protected Breakpoint(Lifetime lifetime)
    {
      Lifetime = lifetime;
    }

    public Lifetime Lifetime { get; }
  }
}
