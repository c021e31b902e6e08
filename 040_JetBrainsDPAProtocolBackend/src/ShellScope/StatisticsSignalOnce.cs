using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a session's statistics event to the IDE side the first time only.</summary>
  public class StatisticsSignalOnce
  {
    private readonly RdSignal<StatisticsSessionId> mySignal;
    private bool myFired;

    public StatisticsSignalOnce(RdSignal<StatisticsSessionId> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id)
    {
      if (myFired) return;
      mySignal.Fire(id);
      myFired = true;
    }
  }
}
