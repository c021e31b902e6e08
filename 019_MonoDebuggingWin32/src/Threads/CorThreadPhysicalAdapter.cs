/*
 * Answers per-thread questions for the debugger front end: the thread's frames, its top frame,
 * ids, name and active exception. Frames come from a stack walker chosen by the session's debug
 * kind. Frames from the exception frames provider are placed in front of them, so they come first
 * in the list. Each call reads live state from the wrapped debugger thread, and nothing is cached
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks.Exceptions;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Threads
{
  public class CorThreadPhysicalAdapter : 
    IThreadPhysicalAdapter<ICorValue>, IFrameEnumerator<ICorFrame>
  {
    [NotNull]
    private readonly IThread<ICorThread> myThread;
    [NotNull]
    private readonly CorDebuggerSession mySession;

    [NotNull]
    private readonly ITypeUniverse myTypeUniverse;
    [NotNull]
    private readonly IValueRoleFactory<ICorValue> myRoleFactory;
    [NotNull]
    private readonly IStackWalkerFactory myStackWalkerFactory;
    [NotNull]
    private readonly CorExceptionFramesProvider myExceptionFramesProvider;

    public CorThreadPhysicalAdapter(IThread<ICorThread> thread, CorDebuggerSession session, ITypeUniverse typeUniverse,
      IValueRoleFactory<ICorValue> roleFactory,
      IStackWalkerFactory stackWalkerFactory,
      CorExceptionFramesProvider exceptionFramesProvider)
    {
      myThread = thread;
      mySession = session;
      myTypeUniverse = typeUniverse;
      myRoleFactory = roleFactory;
      myStackWalkerFactory = stackWalkerFactory;
      myExceptionFramesProvider = exceptionFramesProvider;
    }

    public IReadOnlyList<ICorFrame> EnumerateFrames()
    {
      var debugKind = mySession.Options.DebugKind;
      var pureFrames = myStackWalkerFactory.CreateStackWalker(debugKind.ToWalkerType())
        .Walk(myThread.Thread.CorDebugThread)
        .Select(rawFrame => rawFrame.ToCorFrame(mySession.DebugKind))
        .ToList();
      // The provider receives the first walked frame, or null when the walk yields none. For
      // example, one exception frame plus three walked frames gives a list of four, with the
      // exception frame at index 0.
      return myExceptionFramesProvider.GetExceptionFrames(myThread.Thread, pureFrames.FirstOrDefault())
        .Concat(pureFrames)
        .ToIReadOnlyList();
    }

    public ICorFrame GetTopFrame()
    {
      var topFrame = ICorDebugThreadEx.GetActiveFrame(myThread.Thread.CorDebugThread)
        .ToCorFrame(mySession.DebugKind);
      // The active frame is used only when the provider returns no exception frames; otherwise the
      // provider's first frame wins, as at the head of EnumerateFrames.
      return myExceptionFramesProvider.GetExceptionFrames(myThread.Thread, topFrame).FirstOrDefault() ?? topFrame;
    }

    public ICorValue GetActiveException() =>
      myThread.Thread.CorDebugThread.GetActiveException(mySession);

    public long GetId() =>
      ICorDebugThreadEx.GetThreadId(myThread.Thread.CorDebugThread);

    public int? GetManagedId() =>
      myThread.Thread.CorDebugThread.GetManagedThreadId(mySession);

    public string GetName() =>
      myThread.Thread.CorDebugThread.GetFriendlyThreadName(mySession);

    public bool HasActiveException =>
      myThread.Thread.CorDebugThread.GetActiveException(mySession) != null;

    /// <summary>
    /// Returns null when no exception is active, and each call queries the runtime again.
    /// </summary>
    public IValueReference GetActiveExceptionReference()
    {
      return HasActiveException
        ? new ActiveExceptionValueReference<ICorValue>(myThread, myTypeUniverse, myRoleFactory)
        : null;
    }
  }
}
