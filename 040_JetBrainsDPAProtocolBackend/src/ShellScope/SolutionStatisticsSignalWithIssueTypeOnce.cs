using DPA.Core.Assembler;
using DPA.Core.Model;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  /// <summary>Sends a solution-wide event for an issue type to the IDE side once per issue type.</summary>
  public class SolutionStatisticsSignalWithIssueTypeOnce
  {
    private readonly RdSignal<IssueType> mySignal;
    private readonly IssueTypeVector<bool> myFired = new();

    public SolutionStatisticsSignalWithIssueTypeOnce(RdSignal<IssueType> signal) => mySignal = signal;

    public void Fire(IssueType issueType)
    {
      if (myFired[issueType]) return;
      mySignal.Fire(issueType);
      myFired[issueType] = true;
    }
  }
}
