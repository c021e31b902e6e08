using System;

namespace Mono.Debugging.Backend.Threads
{
  public static class IThreadsManagerEx
  {
    /// <summary>The engine's thread with this id; an id the manager does not know is an error.</summary>
    public static IThread<TThread> GetThreadByIdOrThrow<TThread>(this IThreadsManager<TThread> threadsManager, long id) =>
      threadsManager.GetThreadById(id) ?? throw new InvalidOperationException($"Thread {id} is not known to the threads manager");
  }
}
