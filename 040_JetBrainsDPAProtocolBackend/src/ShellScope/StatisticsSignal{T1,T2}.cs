using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a session's statistics event with its two values to the IDE side.</summary>
  public class StatisticsSignal<T1, T2>
  {
    private readonly RdSignal<(StatisticsSessionId, T1, T2)> mySignal;

    public StatisticsSignal(RdSignal<(StatisticsSessionId, T1, T2)> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id, T1 first, T2 second) => mySignal.Fire((id, first, second));
  }
}
