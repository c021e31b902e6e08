using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends an event that joins two sessions (a parent and its fork) to the IDE side.</summary>
  public class StatisticsSignal2
  {
    private readonly RdSignal<(StatisticsSessionId, StatisticsSessionId)> mySignal;

    public StatisticsSignal2(RdSignal<(StatisticsSessionId, StatisticsSessionId)> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id, StatisticsSessionId otherId) => mySignal.Fire((id, otherId));
  }
}
