using System;
using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  public static class DebuggerSessionTimestampEx
  {
    /// <summary>A value worked out once per stop of the debuggee: it is made again after the debuggee ran.</summary>
    public static TimestampedValue<TValue> CreateTimestampedValue<TValue>(this IDebuggerSession session, Func<TValue> valueFactory) =>
      new TimestampedValue<TValue>(() => session.DebuggeeTimestamp, valueFactory);
  }
}
