using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a session's statistics event with its value to the IDE side.</summary>
  public class StatisticsSignal<T>
  {
    private readonly RdSignal<(StatisticsSessionId, T)> mySignal;

    public StatisticsSignal(RdSignal<(StatisticsSessionId, T)> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id, T value) => mySignal.Fire((id, value));
  }
}
