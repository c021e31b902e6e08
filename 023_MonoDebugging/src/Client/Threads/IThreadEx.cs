/*
 * Extension helpers that read exception, blocking and native-code state from a debugger thread.
 */
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Threads;

public static class IThreadEx
{
  [CanBeNull]
  public static ExceptionInfo GetExceptionInfo([NotNull] this IThread thread, [NotNull] IValueFetchOptions options)
  {
    if (thread.ActiveException is null)
      return null;

    // The options given to ExceptionInfo are switched to allow full invokes; a thread with no
    // active exception yields null instead.
    return new ExceptionInfo(thread.ActiveException, options.AllowFullInvokes(true), Logger.GetLogger<ExceptionInfo>());
  }

  /// <summary>
  /// Returns true when the thread state includes WaitSleepJoin, whatever other bits are set.
  /// </summary>
  public static bool IsBlocked([NotNull] this IThread thread) => thread.GetState().Has(ThreadState.WaitSleepJoin);

  public static bool IsInNativeCode([NotNull] this IThread thread)
  {
    var topFrame = thread.CallStack.TopFrame;
    if (topFrame is null)
      return false;
    return topFrame.Properties.FrameKind == StackFrameKind.NativeFrame;
  }
}
