/*
 * Collects step log messages per thread id, one string builder for each thread. DumpLog returns a
 * thread's accumulated text, or an empty string if there is none, and then discards it so the next
 * dump starts fresh.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.Util;

namespace Mono.Debugging.Client.Steppers
{
  public class StepLogger
  {
    private readonly Dictionary<long, StringBuilder>
      myLogWriters = new Dictionary<long, StringBuilder>();

    public void Log(long threadId, string message) => myLogWriters.GetOrCreateValue(threadId, () => new StringBuilder()).AppendLine(message);
    public string DumpLog(long threadId)
    {
      var result = myLogWriters.TryGetValue(threadId)?.ToString() ?? string.Empty;
      Clear(threadId);
      return result;
    }
    public void Clear(long threadId) => myLogWriters.Remove(threadId);
  }
}
