using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Annotations;
using JetBrains.UI.Interop;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugThreadEx
  {
    /// <summary>The thread's operating-system id, 0 when the API cannot give it.</summary>
    public static uint GetThreadId([NotNull] this ICorDebugThread thread) => thread.GetID(out var id) < 0 ? 0 : id;

    /// <summary>The thread's active frame; throws when the API cannot give it.</summary>
    public static ICorDebugFrame GetActiveFrame([NotNull] this ICorDebugThread thread)
    {
      thread.GetActiveFrame(out var frame).AssertSucceeded("thread.GetActiveFrame()");
      return frame;
    }

    /// <summary>The thread's active frame; null when it has none or the API cannot give it.</summary>
    public static ICorDebugFrame TryGetActiveFrame([NotNull] this ICorDebugThread thread) =>
      thread.GetActiveFrame(out var frame) < 0 ? null : frame;

    /// <summary>The exception the thread is throwing; null when there is none.</summary>
    public static ICorDebugValue GetCurrentException([NotNull] this ICorDebugThread thread) =>
      thread.GetCurrentException(out var exception) < 0 ? null : exception;

    /// <summary>A new evaluation on the thread; throws when the API cannot give one.</summary>
    public static ICorDebugEval CreateEval([NotNull] this ICorDebugThread thread)
    {
      thread.CreateEval(out var eval).AssertSucceeded("thread.CreateEval()");
      return eval;
    }

    /// <summary>Whether the thread is one of the runtime's thread pool threads.</summary>
    public static bool IsWorkerThread([NotNull] this ICorDebugThread thread) =>
      thread.GetUserState(out var state) >= 0 && (state & CorDebugUserState.USER_THREADPOOL) != 0;

    /// <summary>The thread's process; throws when the API cannot give it.</summary>
    public static ICorDebugProcess GetProcess([NotNull] this ICorDebugThread thread)
    {
      thread.GetProcess(out var process).AssertSucceeded("thread.GetProcess()");
      return process;
    }

    /// <summary>The application domain the thread runs in now; throws when the API cannot give it.</summary>
    public static ICorDebugAppDomain GetAppDomain([NotNull] this ICorDebugThread thread)
    {
      thread.GetAppDomain(out var appDomain).AssertSucceeded("thread.GetAppDomain()");
      return appDomain;
    }

    /// <summary>The custom debugger notification object the thread raised; null when there is none.</summary>
    public static ICorDebugValue GetCurrentCustomDebuggerNotification([NotNull] this ICorDebugThread thread) =>
      thread.QI<ICorDebugThread4>() is { } thread4 && thread4.GetCurrentCustomDebuggerNotification(out var value) >= 0 ? value : null;
  }
}
