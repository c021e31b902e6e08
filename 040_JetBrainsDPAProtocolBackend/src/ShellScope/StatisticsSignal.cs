using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a session's statistics event to the IDE side.</summary>
  public class StatisticsSignal
  {
    private readonly RdSignal<StatisticsSessionId> mySignal;

    public StatisticsSignal(RdSignal<StatisticsSessionId> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id) => mySignal.Fire(id);
  }
}
