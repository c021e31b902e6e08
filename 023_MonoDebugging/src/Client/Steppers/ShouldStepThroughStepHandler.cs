/*
 * A step handler that leaves a frame that should not be stopped in. It asks the after-step state
 * and every injected custom handler whether to step through.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class ShouldStepThroughStepHandler<TThread, TAfterStepState, TStepContext> : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {

    public int Priority => 1000;

    [Injected] public IEnumerable<ICustomShouldStepThroughHandler<TThread, TAfterStepState, TStepContext>> CustomHandlers { get; protected internal set; }

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState threadSteppingState)
    {
      // Any stops at the first custom handler that answers true, and it runs none of them when the
      // state itself already answers true. A step in gets the variant result that also covers
      // debugger-hidden code.
      if (state.ShouldStepThrough() || CustomHandlers.Any(handler => handler.ShouldStepThrough(state)))
        return state.IsStepIn() ? StepHandleResult.LeaveIgnoredFrameWithDebuggerInsideDebuggerHidden : StepHandleResult.LeaveIgnoredFrame;
      
      return StepHandleResult.ContinueBreaking;
    }
  }
}
