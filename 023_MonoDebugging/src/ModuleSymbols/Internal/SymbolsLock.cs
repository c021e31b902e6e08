/*
 * Adapts a recursion-enabled ReaderWriterLockSlim to IReaderWriterLock for guarding a module's
 * symbols. Acquire and release calls go straight to the underlying lock. Only write-lock attempts
 * are traced, before and after entering, with the caller's file and member. Explicit interface
 * members forward to the public overloads. The overloads that take caller attributes wrap those
 * values in a CallerInfo first.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Application;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Threading;
using Mono.Debugging.Client;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  public class SymbolsLock : IReaderWriterLock
  {
    private readonly ILogger myLogger = Logger.GetLogger<SymbolsLock>();
    /// <summary>
    /// Recursion lets a thread re-enter a lock it already holds, for example nested reads.
    /// ReaderWriterLockSlim still throws if a thread holding only a read lock tries to enter the
    /// write lock.
    /// </summary>
    private readonly ReaderWriterLockSlim myLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    public SymbolsLock(IDebuggerSession session)
    {
    }

    /// <summary>
    /// Write and upgradeable read modes also shut out writers, so holding any of the three counts
    /// as permission to read.
    /// </summary>
    public bool IsReadAccessAllowed => myLock.IsReadLockHeld || myLock.IsWriteLockHeld || myLock.IsUpgradeableReadLockHeld;

    public bool IsReadLockHeld => myLock.IsReadLockHeld;

    /// <summary>
    /// Only the full write lock counts; an upgradeable read lock is not enough to modify.
    /// </summary>
    public bool IsWriteAccessAllowed => IsWriteLockHeld;

    public bool IsWriteLockHeld => myLock.IsWriteLockHeld;

    /// <summary>
    /// True while at least one thread is waiting to enter write mode; a thread that already holds
    /// the write lock is not counted by WaitingWriteCount.
    /// </summary>
    public bool IsWriteLockRequestedOrHeldBySomeThread => myLock.WaitingWriteCount > 0;

    public IInterruptionSource Interruption => null;

    public IInterruptionSource InterruptionPolite => null;

    void IReaderWriterLock.AcquireReadLock(in CallerInfo callerInfo) => AcquireReadLock(callerInfo);

    void IReaderWriterLock.AcquireWriteLock(in CallerInfo callerInfo) => AcquireWriteLock(callerInfo);

    bool IReaderWriterLock.TryAcquireReadLock(int timeoutMs, in CallerInfo callerInfo) =>
      TryAcquireReadLock(timeoutMs, callerInfo);

    bool IReaderWriterLock.TryAcquireWriteLock(int timeoutMs, in CallerInfo callerInfo) =>
      this.TryAcquireWriteLock(timeoutMs, callerInfo);

    /// <summary>
    /// Read acquisitions are not traced, so these overloads only enter the underlying lock.
    /// </summary>
    public void AcquireReadLock(
      in CallerInfo callerInfo) =>
      myLock.EnterReadLock();

    public void AcquireReadLock(
      [CallerFilePath] string callerFilePath = null,
      [CallerMemberName] string callerMemberName = null) =>
      myLock.EnterReadLock();

    /// <summary>
    /// Logging before and after the blocking call lets the trace show how long a writer waited.
    /// </summary>
    public void AcquireWriteLock(
      in CallerInfo callerInfo)
    {
      LogAction("Acquiring", callerInfo);
      myLock.EnterWriteLock();
      LogAction("Acquired", callerInfo);
    }

    public void AcquireWriteLock(
      [CallerFilePath] string callerFilePath = null,
      [CallerMemberName] string callerMemberName = null)
    {
      // The method name is given as a hint so the log still names something useful when the caller
      // attributes are empty.
      CallerInfo callerInfo = CallerInfo.CreateWithHint(callerFilePath, callerMemberName, nameof (AcquireWriteLock));
      this.AcquireWriteLock(in callerInfo);
    }

    /// <summary>
    /// Each release must run on the thread that acquired the lock; ReaderWriterLockSlim throws
    /// SynchronizationLockException if it does not hold the lock.
    /// </summary>
    public void ReleaseReadLock() => myLock.ExitReadLock();

    public void ReleaseWriteLock() => myLock.ExitWriteLock();

    public bool TryAcquireReadLock(
      int timeoutMs,
      [CallerFilePath] string callerFilePath = null,
      [CallerMemberName] string callerMemberName = null) =>
      myLock.TryEnterReadLock(timeoutMs);

    public bool TryAcquireReadLock(int timeoutMs, in CallerInfo callerInfo) =>
      myLock.TryEnterReadLock(timeoutMs);

    /// <summary>
    /// A timeout of -1 waits indefinitely and 0 just tests. On failure the trace records Timeout
    /// instead of Acquired.
    /// </summary>
    public bool TryAcquireWriteLock(int timeoutMs,
                                    in CallerInfo callerInfo)
    {
      LogAction("Acquiring", callerInfo, timeout: timeoutMs);
      var result = myLock.TryEnterWriteLock(timeoutMs);
      LogAction(result ? "Acquired" : "Timeout", callerInfo, timeout: timeoutMs);
      return result;
    }

    /// <summary>
    /// These parameters carry no caller attributes, so they stay null unless the caller passes them
    /// explicitly.
    /// </summary>
    public bool TryAcquireWriteLock(int timeoutMs, string callerFilePath = null,
                                    string callerMemberName = null)
    {
      var callerInfo = CallerInfo.CreateWithHint(callerFilePath, callerMemberName,
                                                 nameof(TryAcquireWriteLock));
      return TryAcquireWriteLock(timeoutMs, callerInfo);
    }

    /// <summary>
    /// The level check keeps string building out of the common path when tracing is off.
    /// </summary>
    void LogAction(string action, CallerInfo? caller = null, int? timeout = null)
    {
      if (myLogger.IsEnabled(LoggingLevel.TRACE))
      {
        LogActionCold(action, caller, timeout);
      }
    }

    private void LogActionCold(string action, CallerInfo? caller = null, int? timeout = null)
    {
      // With action "Acquired" and a 500 ms timeout this produces "<WriteLockAcquired> timeout=500
      // caller=…".
      var builder = new System.Text.StringBuilder("<WriteLock").Append(action).Append(">");

      if (timeout.HasValue) builder.Append(" timeout=").Append(timeout);
      if (caller.HasValue) builder.Append(" caller=").Append(caller);

      myLogger.Log(
        LogEvent.CreateStructuredForPlayback(myLogger.Category, LoggingLevel.TRACE, builder.ToString()));
    }
  }
}
