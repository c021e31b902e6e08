using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Represents current state after step was completed.
  /// </summary>
  public abstract class AfterStepState<TThread, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
  {
    /// <summary>
    /// One logger is shared by every AfterStepState with the same type arguments, since it is a
    /// static field of the generic type.
    /// </summary>
    protected static readonly ILogger Logger = JetBrains.Util.Logging.Logger.GetLogger<AfterStepState<TThread, TStepContext>>();

    [NotNull]
    public readonly IThread<TThread> Thread;

    protected AfterStepState([NotNull] IThread<TThread> thread)
    {
      Thread = thread;
    }

    /// <summary>
    /// Thread state reporter can contain async queued events.
    /// They can be reported after thread is resumed.
    /// That's why we should check remaining thread callbacks to avoid debugger stop.
    /// </summary>
    public abstract bool HasQueuedCallbacks(TThread thread);

    /// <summary>
    /// Tells whether this state can still be used to decide how stepping continues.
    /// </summary>
    public abstract bool IsValid();

    /// <summary>
    /// True when execution should resume rather than stop after a step-in.
    /// </summary>
    public abstract bool ContinueOnStepIn();

    /// <summary>
    /// Returns true if frame that is goint to be executed next is hidden or should not be considered as execution point for current address.
    /// </summary>
    public abstract bool ShouldStepThrough();

    public abstract long GetThreadId();

    /// <summary>
    /// The first element is the current frame, followed by its callers; smart step-into depends on
    /// this order.
    /// </summary>
    public abstract IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements();

    public abstract bool IsStepOut();
    public abstract bool IsStepIn();

    /// <summary>
    /// Builds the context for the next step issued from this state.
    /// </summary>
    public abstract TStepContext CreateStepContext();
    [NotNull]
    public abstract string GetMethodPositionPresentation();
  }
}
