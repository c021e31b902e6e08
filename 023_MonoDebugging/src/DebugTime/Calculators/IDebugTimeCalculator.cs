using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugging.DebugTime.Models;
using Mono.Debugging.DebugTime.Storage;

namespace Mono.Debugging.DebugTime.Calculators
{
  /// <summary>
  /// Works out how long the debuggee really ran, taking out the time it was stopped by the
  /// debugger.
  /// </summary>
  public interface IDebugTimeCalculator
  {
    /// <param name="queryLifetime">Current value query lifetime (for example local variables value query lifetime). Is required because we must not write to boundaries we are writing to now.</param>
    /// <param name="from">The timestamp where we need to start counting the debugee measurement.</param>
    /// <param name="to">The timestamp where we need to stop counting the debugee measurement.</param>
    /// <param name="closedIntervals">Already cached debug session intervals to process (indexed).</param>
    /// <param name="openIntervals">Debug session opened doubts</param>
    /// <returns>Count of debugee time in <see cref="from"/>-<see cref="to"/> interval.</returns>
    public long Calculate(Lifetime queryLifetime, long from, long to, [NotNull] IReadonlyIntervalsTreeMap closedIntervals,
      [NotNull] IEnumerable<IntervalBorder> openIntervals);
  }
}
