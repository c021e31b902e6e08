/*
 * Abstract base that holds the non-null thread a step runs on. Subclasses supply the thread's
 * numeric id.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers
{
  public abstract class StepContext<TThread>
    where TThread : class
  {
    protected StepContext([NotNull] TThread thread) => Thread = thread;

    abstract public long GetThreadId();
    
    [NotNull]
    public TThread Thread { get; }
  }
}
