using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.DebugTime.Models;
using System;

namespace Mono.Debugging.DebugTime.IntervalProviders
{
  /// <summary>
  /// Sends open and close borders for debugger intervals; every interval that opens must also
  /// close.
  /// </summary>
  public interface IDebugIntervalsProvider
  {
    /// <summary>
    /// Currently capable of providing open doubt debugger intervals, that directly affect the outcome intervals map.
    /// Debugger intervals, that never ends are not allowed.
    /// 
    /// May not send open events, that have been closed already before.
    /// </summary>
    [NotNull]
    ISource<IntervalBorder> IntervalOpened { get; }
    
    /// <summary>
    /// May not send close events, that have been opened already before.
    /// </summary>
    [NotNull]
    ISource<IntervalBorder> IntervalClosed { get; }
    
    /// <summary>
    /// Marked thread safe, so it may be called from any thread while intervals are being produced.
    /// </summary>
    [ThreadSafe] TimeSpan GetDelay();
    /// <summary>
    /// Borders are sent only while the given lifetime is alive.
    /// </summary>
    void Start(Lifetime lifetime);
  }
}
