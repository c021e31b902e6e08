/*
 * Drives a smart step into toward one chosen call. BeforeSmartStepInto records the route of
 * expected callees, the target index and the parent frame, and arms the handler for the active
 * thread. Each completed step then reaches TryStepComplete. It steps into while the parent frame
 * is current and steps out of callees that are not the target. It stops once the parent's direct
 * callee reaches the target route point. Another thread, no managed frames, a missing parent or a
 * parent past its maximum IL offset resets all state through Cancel, and so does a debugger break.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.Steppers
{
  public abstract class SmartStepIntoHandler<TThread, TAfterStepState, TStepContext> : IStepListener<TThread, TStepContext>, IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    private readonly IDebuggerSession mySession;
    private readonly ILogger myLogger;
    private uint myParentFrameToken;
    private string myParentFrameIdentifier;
    /// <summary>
    /// IL offset at or beyond which the parent frame counts as expired, which ends the smart step
    /// into.
    /// </summary>
    private uint myParentFrameMaxIlOffset;
    private List<SmartStepIntoElement> myMethodTokensRoute;
    private int myRouteDestinationIndex;
    private long myThreadId;
    /// <summary>
    /// Index in the route of the last callee matched so far, or -1 before any match. Matching only
    /// searches forward from it.
    /// </summary>
    private int myCurrentVisitedRoutePoint;
    
    protected SmartStepIntoHandler(IDebuggerSession session, ILogger logger)
    {
      mySession = session;
      myLogger = logger;
    }

    private bool IsEnabled { get; set; }

    public void BeforeStepInto(TStepContext stepContext) { }

    public void BeforeStepOut(TStepContext stepContext) { }

    public void BeforeStepOver(TStepContext stepContext) { }

    public void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
      var currentThread = mySession.ActiveThread;
      myMethodTokensRoute = smartStepIntoInfo.Route;
      myRouteDestinationIndex = smartStepIntoInfo.TargetIndex;
      myParentFrameToken = smartStepIntoInfo.CalleeMethodToken;
      myParentFrameIdentifier = smartStepIntoInfo.CalleeMethodIdentifier;
      myParentFrameMaxIlOffset = smartStepIntoInfo.CalleeMethodMaxIlOffset;
      // Starting at -1 lets the first route match begin at index 0.
      myCurrentVisitedRoutePoint = -1;
      myThreadId = currentThread.Id;

      IsEnabled = true;
    }
    
    /// <summary>
    /// Any debugger break drops the pending route, so later ordinary steps are not steered by stale
    /// state.
    /// </summary>
    public void OnDebuggerBreak() => Cancel();

    private void Cancel()
    {
      myMethodTokensRoute = null;
      myRouteDestinationIndex = -1;
      myParentFrameToken = 0;
      myParentFrameIdentifier = null;
      myParentFrameMaxIlOffset = 0;
      myCurrentVisitedRoutePoint = -1;
      myThreadId = -1;
      IsEnabled = false;
    }

    public int Priority => 150;
    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState steppingState)
    {
      if (!IsEnabled)
        return StepHandleResult.ContinueBreaking;

      myLogger.Trace("Smart step into handler is enabled");
      var threadId = state.GetThreadId();
      // Only the thread that was active when BeforeSmartStepInto ran is tracked. An event from any
      // other thread abandons the smart step.
      if (myThreadId != threadId)
      {
        myLogger.Trace($"Received event from different thread (started on {myThreadId}, current - {threadId}), break smart step into");
        Cancel();
        return StepHandleResult.ContinueBreaking;
      }
      
      var stackElementsInfo = state.EnumerateCallStackElements();
      var currentStackElement = stackElementsInfo.FirstOrDefault();
      if (currentStackElement == null)
      {
        myLogger.Trace("Call stack doesn't contain managed frames, cancel smart step into");
        Cancel();
        return StepHandleResult.ContinueBreaking;
      }
      
      // While the parent frame is still current, keep stepping into so its next call is entered,
      // unless its offset has passed the recorded maximum.
      if (IsParentFrame(currentStackElement))
      {
        myLogger.Trace($"Current frame {currentStackElement} is parent frame, continue stepping");
        if (ParentFrameHasExpired(currentStackElement))
        {
          OnParentFrameExpired();
          return StepHandleResult.ContinueBreaking;
        }

        return StepHandleResult.StepInto;
      }
      
      // Counts how far below the current frame the parent is found. A value of 1 means the parent
      // called the current frame directly.
      var stackDepth = 0;
      //Current frame cannot be parent (it should be checked before)
      //That's why start iteration with second frame
      foreach (var stackElement in stackElementsInfo.Skip(1))
      {
        ++stackDepth;
        if (IsParentFrame(stackElement))
        {
          myLogger.Trace($"Frame {stackElement} with index {stackDepth} is parent frame");
          if (ParentFrameHasExpired(stackElement))
          {
            OnParentFrameExpired();
            return StepHandleResult.ContinueBreaking;
          }

          // Only a direct callee of the parent can be the target. The route check also moves the
          // visited point forward as a side effect.
          if (stackDepth == 1 && CheckVisitedTargetRoutePoint(currentStackElement))
          {
            myLogger.Trace($"Found target frame, stopping");
            Cancel();
            return StepHandleResult.ContinueBreaking;
          }
          
          myLogger.Trace($"Parent frame is on depth {stackDepth} > 1, do step out");
          // Reached when the parent is more than one frame down, or when it is the direct caller
          // but the current frame is not the target. Stepping out heads back toward the parent.
          return StepHandleResult.StepOut;
        }
      }

      // The parent frame is neither current nor anywhere on the stack.
      myLogger.Trace("Didn't find the parent frame in stack, stop smart step into");
      Cancel();
      return StepHandleResult.ContinueBreaking;
    }

    private bool IsParentFrame(CallStackElementShortInfo callStackElementShortInfo) =>
      myParentFrameToken == callStackElementShortInfo.MetadataToken &&
      myParentFrameIdentifier == callStackElementShortInfo.Identifier;
    /// <summary>
    /// Example: with a maximum of 40, offsets 40 and above expire the parent frame, but 39 does
    /// not.
    /// </summary>
    private bool ParentFrameHasExpired(CallStackElementShortInfo callStackElementShortInfo) => myParentFrameMaxIlOffset <= callStackElementShortInfo.IlOffset;
    private void OnParentFrameExpired()
    {
      myLogger.Trace("Parent frame is expired, cancel smart step into.");
      Cancel();
    }

    private bool CheckVisitedTargetRoutePoint(CallStackElementShortInfo stackElementShortInfo)
    {
      // Once the point just before the destination has been visited, the next direct callee is
      // accepted as the target without matching its token or identifier.
      if (myCurrentVisitedRoutePoint == myRouteDestinationIndex - 1)
        return true;
      
      // The search runs forward only, so entries up to the last visited point are never matched
      // again. If nothing matches, the visited point stays unchanged and false is returned.
      for (var i = myCurrentVisitedRoutePoint + 1; i < myMethodTokensRoute.Count; i++)
      {
        // Both the identifier and the token must agree for a match.
        if (myMethodTokensRoute[i].Identifier == stackElementShortInfo.Identifier &&
            myMethodTokensRoute[i].MetadataToken == stackElementShortInfo.MetadataToken)
        {
          myCurrentVisitedRoutePoint = i;
          // Example: route [A, B, C] with destination 2. Entering A sets the point to 0 and
          // returns false. B sets it to 1 and returns false. The next callee then passes the first
          // check and is accepted.
          return i >= myRouteDestinationIndex;
        }
      }

      return false;
    }
  }
}
