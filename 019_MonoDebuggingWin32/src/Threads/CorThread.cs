/*
 * Wraps a runtime debugger thread so it can be compared, hashed and have its debug state read or
 * changed, with a trace log entry for each state change. Equality and hashing both defer to the
 * wrapped thread object. As a result, two wrappers made at different times for the same underlying
 * thread match, which lets sets of threads be searched with freshly created wrappers.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Threads
{
  public class CorThread : ICorThread, IEquatable<CorThread>
  {
    [NotNull]
    private static readonly ILogger ourLog = Logger.GetLogger<CorThread>();

    private CorThread([NotNull] ICorDebugThread thread)
    {
      CorDebugThread = thread;
    }

    /// <summary>
    /// Maps null to null, so callers can project thread lists that may hold nulls without checking
    /// each item first.
    /// </summary>
    [ContractAnnotation("null => null; notnull => notnull"), CanBeNull]
    public static CorThread Create([CanBeNull] ICorDebugThread thread) =>
      thread is null ? null : new CorThread(thread);

    public ICorDebugThread CorDebugThread { get; }
    public uint ThreadId => CorDebugThread.GetThreadId();

    public CorDebugThreadState GetDebugState() =>
      CorDebugThread.GetDebugState();

    public int SetDebugState(CorDebugThreadState state)
    {
      ourLog.WhenTrace()?.Log($"{nameof(SetDebugState)}: {ThreadId}, {state}");
      return CorDebugThread.SetDebugState(state);
    }

    public bool Equals(CorThread other)
    {
      if (other is null)
        return false;
      if (ReferenceEquals(this, other))
        return true;
      return CorDebugThread.Equals(other.CorDebugThread);
    }

    public override bool Equals(object obj)
    {
      if (obj is null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      if (obj.GetType() != GetType())
        return false;

      return Equals((CorThread) obj);
    }

    public override int GetHashCode() =>
      CorDebugThread.GetHashCode();
  }
}
