// Stand-in for the platform's lock cookies: the lock is held until the cookie is disposed.
using System;
using System.Runtime.CompilerServices;

namespace JetBrains.Util.Threading
{
  public static class ReaderWriterLockEx
  {
    public static void AcquireReadLock(this IReaderWriterLock rwLock, [CallerFilePath] string file = null, [CallerMemberName] string member = null)
    {
      var caller = CallerInfo.CreateWithHint(file, member, nameof(AcquireReadLock));
      rwLock.AcquireReadLock(in caller);
    }

    public static IDisposable UsingReadLock(this IReaderWriterLock rwLock, [CallerFilePath] string file = null, [CallerMemberName] string member = null)
    {
      var caller = CallerInfo.CreateWithHint(file, member, nameof(UsingReadLock));
      rwLock.AcquireReadLock(in caller);
      return new Cookie(rwLock.ReleaseReadLock);
    }

    public static IDisposable UsingWriteLock(this IReaderWriterLock rwLock, [CallerFilePath] string file = null, [CallerMemberName] string member = null)
    {
      var caller = CallerInfo.CreateWithHint(file, member, nameof(UsingWriteLock));
      rwLock.AcquireWriteLock(in caller);
      return new Cookie(rwLock.ReleaseWriteLock);
    }

    private sealed class Cookie : IDisposable
    {
      private Action myRelease;
      public Cookie(Action release) => myRelease = release;
      public void Dispose() => System.Threading.Interlocked.Exchange(ref myRelease, null)?.Invoke();
    }
  }
}
