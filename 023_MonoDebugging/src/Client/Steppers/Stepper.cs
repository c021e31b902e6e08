/*
 * Coordinates stepping for a debugger session, generic over the thread type. After a step
 * finishes, HandleStepComplete walks the injected step handlers from highest to lowest priority
 * and acts on the first result that is not ContinueBreaking: a further step, a continue, or
 * leaving a frame. Each of StepInto, StepOver and StepOut first notifies every listener, then
 * offers the step to the extra steppers, and only if none accepts falls back to the subclass's
 * DoStep method. Per-thread ThreadSteppingState lives in SteppingStates from the first completed
 * step until Deactivate removes it, so flags set for one handler result carry over to the next
 * stop on that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Diagnostics;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;


namespace Mono.Debugging.Client.Steppers
{
  public abstract class Stepper<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    private readonly IDebuggerSession mySession;
    /// <summary>
    /// Holds the handlers as a list sorted by descending Priority, built once by the StepHandlers
    /// setter, so HandleStepComplete never re-sorts.
    /// </summary>
    private IEnumerable<IStepHandler<TThread, TAfterStepState, TStepContext>> mySortedStepHandlers;

    /// <summary>
    /// Keyed with the comparer passed to the constructor, so that comparer decides whether two
    /// thread objects are the same thread.
    /// </summary>
    protected readonly Dictionary<TThread, ThreadSteppingState> SteppingStates;
    protected readonly ILogger Logger;

    /// <summary>
    /// Null while step logging is off; every use goes through ?. so logging calls are skipped then.
    /// </summary>
    [CanBeNull]
    public StepLogger StepperLogger { get; private set; }

    [CanBeNull]
    protected TThread ActiveThread => ThreadsManager.ActiveThread?.Thread;

    [Injected]
    protected internal IEnumerable<IAdditionalStepper<TThread, TStepContext>> ExtraSteppers { get; protected set; }

    [Injected]
    protected internal IEnumerable<IStepListener<TThread, TStepContext>> StepListeners { get; protected set; }

    [Injected]
    protected internal IEnumerable<IStepHandler<TThread, TAfterStepState, TStepContext>> StepHandlers
    {
      get => mySortedStepHandlers;
      // OrderByDescending is a stable sort, so handlers with equal Priority keep their injection
      // order; ToList fixes that order once.
      protected set => mySortedStepHandlers = value.OrderByDescending(x => x.Priority).ToList();
    }

    [Injected]
    protected internal IThreadsManager<TThread> ThreadsManager { get; set; }
    
    protected Stepper(ILogger logger, IDebuggerSession session, IEqualityComparer<TThread> equalityComparer)
    {
      SteppingStates = new Dictionary<TThread, ThreadSteppingState>(equalityComparer);
      Logger = logger;
      mySession = session;
    }

    /// <summary>
    /// Returns the stored state for the thread or creates, stores and returns an empty one, so
    /// flags a handler result sets survive to the next step complete on that thread.
    /// </summary>
    private ThreadSteppingState GetSteppingState(TThread thread)
    {
      if (SteppingStates.TryGetValue(thread, out var steppingState))
        return steppingState;

      steppingState = new ThreadSteppingState();
      SteppingStates[thread] = steppingState;

      return steppingState;
    }

    /// <summary>
    /// Returns true when a handler took over the stop (the debugger resumes or steps again) and
    /// false when the stop should break. Handlers run in priority order and the first whose result
    /// is not ContinueBreaking wins; a handler that throws is logged and skipped, so it does not
    /// block the handlers after it.
    /// </summary>
    public bool HandleStepComplete(TThread thread, TAfterStepState state)
    {
      Logger.Trace($"Handle Step Complete, state: {state}");

      StepperLogger?.Log(ThreadsManager.GetThread(thread).Id, "------------------------");
      StepperLogger?.Log(ThreadsManager.GetThread(thread).Id, $"Stepper is in the method {state.GetMethodPositionPresentation()}");

      // With this session option set no handler runs and no stepping state is created, so every
      // stop breaks.
      if (mySession.Options.DisableSteppingHandlers)
      {
        Logger.Trace("Stepper handlers are disabled, continue breaking");
        return false;
      }
      
      var steppingState = GetSteppingState(thread);

      foreach (var stepHandler in StepHandlers)
      {
        try
        {
          if (CheckStepHandler(stepHandler, state, steppingState))
          {
            Logger.Trace($"Step handler of type {stepHandler.GetType()} handled step complete");
            return true;
          }
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepComplete");
        }
      }

      return false;
    }

    /// <summary>
    /// Turns a handler's result into a debugger action. The AutoStepInto and
    /// StepInsideDebuggerHidden variants set that flag on the thread's stepping state before
    /// acting, so the next step complete sees it. Returns false only for ContinueBreaking; an
    /// unknown result throws, which HandleStepComplete catches and logs before trying the next
    /// handler.
    /// </summary>
    private bool CheckStepHandler(IStepHandler<TThread, TAfterStepState, TStepContext> stepHandler,
                                  TAfterStepState afterStepState,
                                  ThreadSteppingState steppingState)
    {
      Logger.Trace($"Try handle step complete with {stepHandler.GetType()}");

      var handleResult = stepHandler.TryStepComplete(afterStepState, steppingState);

      Logger.Trace($"Step handler of type {stepHandler.GetType().Name}, handle result: {handleResult}");

      switch (handleResult)
      {
        case StepHandleResult.ContinueBreaking:
          return false;
        case StepHandleResult.ContinueExecution:
          ThreadsManager.ContinueWithTimeStamp();
          break;
        case StepHandleResult.StepOut:
          StepOut(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepOutWithAutoStepInto:
          steppingState.AutoStepInto = true;
          StepOut(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepInto:
          StepInto(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepIntoWithAutoStepInto:
          steppingState.AutoStepInto = true;
          StepInto(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.LeaveIgnoredFrame:
          TryLeaveIgnoredFrame(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.LeaveIgnoredFrameWithDebuggerInsideDebuggerHidden:
          steppingState.StepInsideDebuggerHidden = true;
          TryLeaveIgnoredFrame(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.LeaveIgnoredFrameWithAutoStepInto:
          steppingState.AutoStepInto = true;
          TryLeaveIgnoredFrame(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepOver:
          StepOver(afterStepState.CreateStepContext());
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(handleResult));
      }

      // Reached only for results that triggered an action, so the step log records which handler
      // consumed the stop and with what strategy.
      StepperLogger?.Log(afterStepState.GetThreadId(),
                         $"Step completed is handled by {stepHandler.GetType().Name}, strategy: {handleResult}");
      
      return true;
    }

    /// <summary>
    /// Keys are copied to an array first because Deactivate removes entries from SteppingStates,
    /// which would break a live enumeration.
    /// </summary>
    public void DeactivateAll()
    {
      foreach (var thread in SteppingStates.Keys.ToArray())
        Deactivate(thread);
    }

    /// <summary>
    /// Lets the subclass clean up before the thread's stepping state is dropped, then clears that
    /// thread's step log if logging is on.
    /// </summary>
    public void Deactivate(TThread thread)
    {
      OnDeactivateThread(thread);

      SteppingStates.Remove(thread);

      StepperLogger?.Clear(ThreadsManager.GetThread(thread).Id);
    }

    protected abstract void OnDeactivateThread(TThread thread);

    public void Reset()
    {
      DeactivateAll();
    }

    /// <summary>
    /// Enabling replaces any existing logger with a fresh one and disabling drops it, so earlier
    /// log entries are lost either way.
    /// </summary>
    public void SetStepLoggingEnabled(bool value)
    {
      StepperLogger = value ? new StepLogger() : null;
    }

    /// <summary>
    /// All listeners are notified before any stepper runs, and each listener's exception is logged
    /// without stopping the others. The first extra stepper returning true ends the step; one that
    /// throws is logged and the next is tried. DoStepInto runs only when no extra stepper accepted.
    /// </summary>
    public void StepInto(TStepContext stepContext)
    {
      StepperLogger?.Log(stepContext.GetThreadId(), "Step into executed");
      Logger.Trace($"Start step into on thread {stepContext.GetThreadId()}");

      foreach (var stepListener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {stepListener.GetType()}");
          stepListener.BeforeStepInto(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var extraStepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step into with {extraStepper.GetType()}");

          if (!extraStepper.TryStepInto(stepContext))
            continue;
          
          StepperLogger?.Log(stepContext.GetThreadId(),
                             $"Handled step into by {extraStepper.GetType()}");
          Logger.Trace($"{extraStepper.GetType()} handled step into");

          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepInto(stepContext);
    }

    /// <summary>
    /// Same sequence as StepInto: listeners via BeforeStepOver, then extra steppers via
    /// TryStepOver, then DoStepOver as the fallback. Unlike StepInto, the start of the step is not
    /// written to the step log.
    /// </summary>
    public void StepOver(TStepContext stepContext)
    {
      Logger.Trace($"Start step over on thread {stepContext.GetThreadId()}");

      foreach (var stepListener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {stepListener.GetType()}");
          stepListener.BeforeStepOver(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var extraStepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step over with {extraStepper.GetType()}");

          if (!extraStepper.TryStepOver(stepContext))
            continue;
          
          StepperLogger?.Log(stepContext.GetThreadId(),
                             $"Handled step over by {extraStepper.GetType()}");
          Logger.Trace($"{extraStepper.GetType()} handled step over");

          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepOver(stepContext);
    }
    
    /// <summary>
    /// Same sequence for step out: BeforeStepOut on every listener, TryStepOut on the extra
    /// steppers, and DoStepOut when none accepts.
    /// </summary>
    public void StepOut(TStepContext stepContext)
    {
      Logger.Trace($"Start step out on thread {stepContext.GetThreadId()}");

      foreach (var stepListener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {stepListener.GetType()}");
          stepListener.BeforeStepOut(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var extraStepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step out with {extraStepper.GetType()}");

          if (!extraStepper.TryStepOut(stepContext))
            continue;
          
          StepperLogger?.Log(stepContext.GetThreadId(),
                             $"Handled step out by {extraStepper.GetType()}");
          Logger.Trace($"{extraStepper.GetType()} handled step out");
          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepOut(stepContext);
    }

    protected abstract void DoStepInto(TStepContext stepContext);

    protected abstract void DoStepOver(TStepContext stepContext);

    protected abstract void DoStepOut(TStepContext stepContext);

    /// <summary>
    /// Steps into a chosen call on the route. The target must index into the route or an
    /// ArgumentException is thrown. When the target lies before the current position and has a
    /// non-negative offset, execution is first moved back to it. Listeners then get the rest of the
    /// route from the current index, and the session performs an ordinary line step.
    /// </summary>
    public void SmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
      var targetIndex = smartStepIntoInfo.TargetIndex;
      var route = smartStepIntoInfo.Route;

      if (targetIndex < 0 || route.Count <= targetIndex)
        throw new ArgumentException("Smart step into target index is invalid");

      var element = route[targetIndex];
      var currentIndex = smartStepIntoInfo.CurrentIndex;
      
      Logger.Trace(
                   $"Start smart step into, route length: {route.Count}, target index: {targetIndex}, current index: {currentIndex}");

      // Example: 4-element route, current index 2, target 0 with offset 10, so the session jumps
      // to offset 10 and the current index is recomputed. A negative offset skips the jump.
      if (targetIndex < currentIndex && element.Offset >= 0)
      {
        Logger.Trace("Do set next statement");
        var ilOffsetAfter = mySession.SetNextStatement((int)element.Offset, false);

        // The current index is recomputed from the offset the session returns: the first route
        // element whose offset is at or past it, or 0 if there is none.
        var closestElementAfterSetNextStatementPoint = route.FirstOrDefault(el => el.Offset >= ilOffsetAfter);
        currentIndex = closestElementAfterSetNextStatementPoint != null
                         ? route.IndexOf(closestElementAfterSetNextStatementPoint)
                         : 0;
      }

      foreach (var stepListener in StepListeners)
      {
        try
        {
          // The sub-info runs from currentIndex to the end of the route; index 1 in a 4-element
          // route passes 3 elements.
          stepListener.BeforeSmartStepInto(smartStepIntoInfo.GetSubInfo(currentIndex, route.Count - currentIndex));
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeSmartStepInto");
        }
      }

      mySession.StepLine();
    }

    /// <summary>
    /// Forwards a debugger break to every listener, logging each listener's failure so the rest
    /// still run.
    /// </summary>
    public void OnDebuggerBreak()
    {
      foreach (var stepListener in StepListeners)
      {
        try
        {
          Logger.Trace($"{stepListener.GetType()}.OnDebuggerBreak");
          stepListener.OnDebuggerBreak();
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call OnDebuggerBreak");
        }
      }
    }

    /// <summary>
    /// Invoked for the three LeaveIgnoredFrame handler results, after any flag they set on the
    /// stepping state.
    /// </summary>
    protected abstract void TryLeaveIgnoredFrame(TStepContext stepContext);
  }
}
