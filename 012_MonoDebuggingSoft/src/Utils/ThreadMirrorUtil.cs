/*
 * Maps a runtime thread mirror to the session's thread object through the session's threads
 * manager.
 */
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Soft.Utils
{
  public static class ThreadMirrorUtil
  {
    /// <summary>The session's thread for the runtime's thread.</summary>
    [NotNull]
    public static IThread<ThreadMirror> GetDebuggerThread([NotNull] this ThreadMirror thread, [NotNull] SoftDebuggerSession session) =>
      session.ThreadsManager.GetThread(thread);
  }
}
