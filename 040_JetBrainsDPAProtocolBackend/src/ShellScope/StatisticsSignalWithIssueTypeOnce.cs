using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.ShellComponents;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a session's event for an issue type to the IDE side once per issue type.</summary>
  public class StatisticsSignalWithIssueTypeOnce
  {
    private readonly RdSignal<(StatisticsSessionId, IssueType)> mySignal;
    private readonly IssueTypeVector<bool> myFired = new();

    public StatisticsSignalWithIssueTypeOnce(RdSignal<(StatisticsSessionId, IssueType)> signal) => mySignal = signal;

    public void Fire(StatisticsSessionId id, IssueType issueType)
    {
      if (myFired[issueType]) return;
      mySignal.Fire((id, issueType));
      myFired[issueType] = true;
    }
  }
}
