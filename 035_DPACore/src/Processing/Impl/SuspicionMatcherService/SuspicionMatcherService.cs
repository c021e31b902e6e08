/*
 * Wires the per-type matchers to the sessions. Each active session's suspicions go to the matcher
 * registered for their issue type, and every matcher's issue signals are forwarded to this
 * service's own signals. Removal and prefiltering are routed by issue type in the same way.
 */
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Hands the suspicions of every active session to the matcher of their issue type, and gathers the issues the
  /// matchers find.
  /// </summary>
  [UsedImplicitly]
  public class SuspicionMatcherService : ISuspicionMatcherService, ISuspicionPrefilter
  {
    private readonly IIssueTypeServiceLocator<ISuspicionMatcher> myMatchers;

    public SuspicionMatcherService(Lifetime lifetime, [NotNull] IActiveSessionsEvents activeSessions,
      [NotNull] IIssueTypeServiceLocator<ISuspicionMatcher> matchers)
    {
      myMatchers = matchers;
      // The signal properties are initialized before the constructor body runs, so their Fire
      // methods can be forwarded here. Forwarding stops when the service lifetime ends.
      foreach (var matcher in matchers.AllServices)
      {
        matcher.OnNewIssue.Advise(lifetime, OnNewIssue.Fire);
        matcher.OnExistingIssue.Advise(lifetime, OnExistingIssue.Fire);
      }
      // Each session's subscription is bound to the lifetime that ForEachItem gives that session,
      // so it ends when the session leaves the active set.
      activeSessions.Sessions.ForEachItem(lifetime, (sessionLifetime, session) =>
        session.OnSuspicion.Advise(sessionLifetime, suspicion => myMatchers[suspicion.IssueType].HandleSuspicion(suspicion, session)));
    }

    public ISignal<SessionIssue> OnExistingIssue { get; } = new Signal<SessionIssue>();
    public ISignal<SessionIssue> OnNewIssue { get; } = new Signal<SessionIssue>();

    public void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId, IssueType issueType) =>
      myMatchers[issueType].RemoveIssue(issueMatcherHash, issueId);

    public bool PrefilterSuspicion(Suspicion suspicion, ISession session, bool overThreshold) =>
      myMatchers[suspicion.IssueType].PrefilterSuspicion(suspicion, session, overThreshold);
  }
}
