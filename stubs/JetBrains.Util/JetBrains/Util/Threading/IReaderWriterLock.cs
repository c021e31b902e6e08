// Stand-in for the platform's reader-writer lock interface; the caller info says who takes the lock.
namespace JetBrains.Util.Threading
{
  public interface IReaderWriterLock
  {
    void AcquireReadLock(in CallerInfo callerInfo);
    void AcquireWriteLock(in CallerInfo callerInfo);
    bool TryAcquireReadLock(int timeoutMs, in CallerInfo callerInfo);
    bool TryAcquireWriteLock(int timeoutMs, in CallerInfo callerInfo);
    void ReleaseReadLock();
    void ReleaseWriteLock();
  }
}
