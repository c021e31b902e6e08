using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An operation run in the debuggee whose result is a debuggee value; each engine says how it runs and stops.
  /// </summary>
  public abstract class AsyncOperationBase<TValue> : IAsyncOperationBase
  {
    public abstract Task RawTask { get; }
    public abstract string Description { get; }
    public abstract void Abort();
    public abstract bool WasStoppedAtBreakEvent { get; }
    public abstract LifetimeDefinition CancellationDef { get; }
    public abstract LifetimeDefinition EvaluationDef { get; }
    public bool NeedToRestoreAfterInterruption { get; set; }
  }
}
