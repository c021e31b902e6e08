using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.EvaluateResultValueTracker;

namespace Mono.Debugging.Win32.EvaluateResultValueTracker
{
  /// <summary>
  /// Tracks the immediate evaluations of a Cor session. Its holder is the session's one holder, so the session, this
  /// tracker and the synthetic variable manager share it.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorEvaluateResultTracker : BaseEvaluateResultTracker<ICorValue>
  {
    public CorEvaluateResultTracker(ILogger logger) : base(logger)
    {
    }

    [DebuggerSessionComponent(typeof(CorDebuggerType))]
    protected class CorEvaluateResultHolder : EvaluateResultHolder
    {
    }
  }
}
