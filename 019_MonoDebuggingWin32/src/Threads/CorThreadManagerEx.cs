/*
 * Checks whether a thread is suspended, and recovers once if the thread object has been neutered.
 * In that case it logs, fetches a fresh thread by id from the same manager and asks again. If no
 * thread with that id is found, it throws InvalidOperationException carrying the original error.
 * Any other exception, or a failure on the second attempt, propagates unchanged.
 */
using System;
using JetBrains.Util;
using JetBrains.Util.Special;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Win32.Threads
{
  public static class CorThreadManagerEx
  {
    // CORDBG_E_OBJECT_NEUTERED
    private const int ObjectNeuteredHResult = unchecked((int) 0x8013134F);

    public static bool IsThreadSuspendedWithRefresh(
      this IThreadsManager<ICorThread> manager, ICorThread thread, uint threadId)
    {
      try
      {
        return manager.IsThreadSuspended(thread);
      }
      catch (Exception e) when (e.HResult == ObjectNeuteredHResult)
      {
        var logger = JetBrains.Util.Logging.Logger.GetLogger<IThreadsManager<ICorThread>>();
        logger.Info("Thread is neutered. Trying to refresh it");
        var refreshedThread = manager.GetThreadById(threadId);
        if (refreshedThread == null)
          throw new InvalidOperationException(
            "IsThreadSuspendedWithRefresh: Couldn't refresh thread",
            e);

        logger.Info("Thread was successfully refreshed");
        return manager.IsThreadSuspended(refreshedThread)
          .With(x => logger.Info($"Successfully called {nameof(IThreadsManager<ICorThread>.IsThreadSuspended)}. Result: {x}"));
      }
    }
  }
}
