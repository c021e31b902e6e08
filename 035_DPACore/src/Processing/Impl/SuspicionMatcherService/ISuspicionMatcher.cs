/*
 * Handles suspicions within a session and reports the resulting issues on two signals, one for
 * issues already known and one for new ones. It also removes issues by matcher hash and id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Storage.Dal;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  public interface ISuspicionMatcher
  {
    ISignal<SessionIssue> OnExistingIssue { get; }
    ISignal<SessionIssue> OnNewIssue { get; }

    void HandleSuspicion(Suspicion baseSuspicion, ISession session);
    void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId);
    /// <summary>
    /// Returns a bool decision for a suspicion, given its session and whether it is over the
    /// threshold.
    /// </summary>
    bool PrefilterSuspicion(Suspicion suspicion, ISession session, bool overThreshold);
  }
}
