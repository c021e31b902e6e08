/*
 * Keeps snapshots of call-stack frames taken when an exception is handled inside a user-code async
 * state machine, and later returns them as extra frames when that exception is active on a thread.
 * `AddHandledExceptionTraceInfo` stores the snapshots under the exception's object-id label.
 * `GetExceptionFrames` looks that label up again and merges the saved snapshots with the current
 * top frame. Because the class listens for object-id removal, removing a label also drops its
 * saved frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Client;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Snapshot;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.CallStacks.Exceptions
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExceptionFramesProvider: IObjectIdListener
  {
    /// <summary>
    /// The listener registration lasts for the given lifetime, so `OnObjectIdRemoved` keeps the
    /// saved traces in step with the labels.
    /// </summary>
    public CorExceptionFramesProvider(IObjectIdManager<ICorValue> objectIdManager, Lifetime lifetime)
    {
      myObjectIdManager = objectIdManager;
      objectIdManager.RegisterObjectIdListener(this,lifetime);
    }
    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }
    
    [Injected]
    internal CorExternalCodeInfoProvider ExternalCodeInfoProvider { get; set; }
    
    
    /// <summary>
    /// Each guard returns an empty sequence: the option is off, no exception was raised, the thread
    /// has no active exception, there is no top frame, or nothing was saved under the exception's
    /// label.
    /// </summary>
    public IEnumerable<ICorFrame> GetExceptionFrames(ICorThread thread, ICorFrame topFrame)
    {
      if (!Session.Options.TrackHandledExceptionsInAsyncCode)
        return EmptyList<ICorFrame>.Enumerable;
      if (!Session.EventProcessor.CorExceptionEventsProcessor.ExceptionRaised)
        return EmptyList<ICorFrame>.Enumerable;

      ourLogger.Trace("Refreshing existing handles before trying to obtain exception label");
      // Handles are refreshed before the label lookup so that `GetObjectId` matches the exception
      // against current handles.
      myObjectIdManager.RefreshHandles();

      ourLogger.Trace(@$"The list of saved exception traces: {mySavedFrameTraces.Count}");

      var ex  = ICorDebugThreadUtil.GetActiveException(thread.CorDebugThread, Session);

      if (ex == null)
        return EmptyList<ICorFrame>.Enumerable;
      
      
      
      if (topFrame == null)
        return EmptyList<ICorFrame>.Enumerable;
      
      var objectId = myObjectIdManager.GetObjectId(ex);
      if (objectId == null)
        return EmptyList<ICorFrame>.Enumerable;

      if (!mySavedFrameTraces.TryGetValue(objectId, out var snapshotInfos))
        return EmptyList<ICorFrame>.Enumerable;

      var snapshotFramesTrace = new CorSnapshotFramesTrace(snapshotInfos, topFrame);
      return snapshotFramesTrace.GetFrames();
    }

    public void AddHandledExceptionTraceInfo(ICorFrame handlerFrame, ICorDebugThread exceptionThread)
    {
      try
      {
        if (!Session.Options.TrackHandledExceptionsInAsyncCode)
          return;
        if (!IsUserCodeHandlerFrame(handlerFrame))
          return;
        if (!IsStateMachineFunction(handlerFrame))
          return;

        ourLogger.Trace("Exception handler frame is compiler-generated, but also is in user code, save it");

        var thread = Session.ThreadsManager.GetThread(CorThread.Create(exceptionThread));
        var activeException = thread.ActiveException;
        if (activeException == null)
        {
          ourLogger.Error("ActiveException should not be null at this point");
          return;
        }
        // An existing label for the exception is reused. Otherwise a new label is created from the
        // counter, giving "$saved_exception_0", then "$saved_exception_1", and so on. The counter
        // increases only when a new label is made.
        var id = myObjectIdManager.GetObjectId(exceptionThread.GetActiveException(Session)) ??
                 ((ObjectIdManager<ICorValue>) myObjectIdManager).MakeObjectId(activeException, $"$saved_exception_{mySavedExceptionCounter++}", false);
        
        var callStack = thread.CallStack as ICallStack<ICorFrame>;
        if (callStack == null)
        {
          ourLogger.Warn("Unable to get callstack");
          return;
        }

        // Frames already flagged as exception traces are left out, so traces added earlier are not
        // saved again and the handler index counts only real frames.
        var frames = callStack.Frames.Where(frame => !frame.Properties.IsExceptionTrace).AsIList();
        var indexOfHandler = frames.Select(frame => frame.Frame).AsIList().IndexOf(handlerFrame);
        if (indexOfHandler < 0)
        {
          ourLogger.Warn("Unable to find handler frame index");
          return;
        }

        // Takes the frames from the top down to and including the handler. For example, a handler
        // at index 2 gives 3 snapshots.
        List<CorFrameSnapshotInfo> infos;
        using (ourLogger.PerformanceCookie("Creating threads snapshot"))
          infos = frames.Take(indexOfHandler+1)
            .Select(frame => CorFrameSnapshotUtils.CreateSnapshotInfo(frame, Session.EvaluationOptions)).ToList();
        // Handling the same exception again appends to its existing list, so the saved frames
        // accumulate in the order they were captured.
        if (!mySavedFrameTraces.TryGetValue(id, out var previouslySavedInfos))
        {
          previouslySavedInfos = new List<CorFrameSnapshotInfo>();
          mySavedFrameTraces[id] = previouslySavedInfos;
        }
        previouslySavedInfos.AddRange(infos);
      }
      catch (Exception e)
      {
        // All failures are logged here, so a failed capture never interrupts handling of the
        // exception event.
        ourLogger.Error(e);
      }
    }
    
    private bool IsUserCodeHandlerFrame(ICorFrame frame)
    {
      return ExternalCodeInfoProvider.GetFrameInfo(frame) == ExternalCodeInfo.UserCode;
    }
    
    
    private bool IsStateMachineFunction(ICorFrame frame)
    {
      return frame is ICorIlFrame corIlFrame && corIlFrame.GetFunction().IsStateMachineMoveNextMethod(Session);
    }
    
    
    public void OnObjectIdRemoved(string label)
    {
      mySavedFrameTraces.Remove(label);
    }

    private int mySavedExceptionCounter;
    private readonly IObjectIdManager<ICorValue> myObjectIdManager;

    /// <summary>
    /// Saved frame snapshots, keyed by the exception's object-id label.
    /// </summary>
    private readonly Dictionary<string, List<CorFrameSnapshotInfo>> mySavedFrameTraces = new();

    private static readonly ILogger ourLogger = Logger.GetLogger<CorExceptionFramesProvider>();
  }
}
