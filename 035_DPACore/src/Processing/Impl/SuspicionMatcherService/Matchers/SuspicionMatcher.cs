/*
 * Persists each suspicion's stack trace and occurrence before matching, so the occurrence is
 * stored whether it joins an issue or starts one. Candidates come from the hash index and are
 * confirmed by comparing full match data. The first confirmed issue is updated and announced on
 * OnExistingIssue; otherwise a new issue is created and announced on OnNewIssue.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService.Matchers
{
  /// <summary>
  /// Matches the suspicions of one issue type against the stored issues: one with the same payload and stack
  /// gets the suspicion as its last occurrence (and as its max when the metric is larger), otherwise a new issue
  /// is stored.
  /// </summary>
  [UsedImplicitly]
  public class SuspicionMatcher<TIssuePayload, TOccurrencePayload> : ISuspicionMatcher
    where TIssuePayload : IIssuePayload<TIssuePayload>
    where TOccurrencePayload : IOccurrencePayload
  {
    private readonly IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload> myHelper;

    public SuspicionMatcher([NotNull] IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload> helper)
    {
      myHelper = helper;
    }

    public ISignal<SessionIssue> OnExistingIssue { get; } = new Signal<SessionIssue>();
    public ISignal<SessionIssue> OnNewIssue { get; } = new Signal<SessionIssue>();

    public void HandleSuspicion(Suspicion baseSuspicion, ISession session)
    {
      // The service routes suspicions by issue type, so the cast relies on this matcher being
      // registered for the suspicion's payload types.
      var suspicion = (Suspicion<TIssuePayload, TOccurrencePayload>) baseSuspicion;
      var stackTrace = myHelper.PersistStackTrace(suspicion.RuntimeStackTrace, session.Metadata);
      var matchData = new IssueMatchData<TIssuePayload>(suspicion.IssuePayload, stackTrace);
      var occurrence = myHelper.PersistOccurrence(
        new Occurrence<TOccurrencePayload>(OccurrenceId.Empty, suspicion.OccurrencePayload, session.Info));

      foreach (var (issueId, dalIssue) in myHelper.GetDalIssues(matchData.IssueMatcherHash))
      {
        if (!IssueMatchingDataComparer<TIssuePayload>.Instance.Equals(myHelper.LoadIssueMatchingData(issueId, dalIssue), matchData))
          continue;
        var issue = (Issue<TIssuePayload, TOccurrencePayload>) myHelper.LoadIssue(issueId);
        // Only a strictly larger metric replaces the max. With a stored max of 40, a new 40 keeps
        // the old one, while 55 takes its place.
        var max = occurrence.Metric > issue.MaxConcreteOccurrence.Metric ? occurrence : issue.MaxConcreteOccurrence;
        // The new occurrence becomes both the last occurrence and the last over threshold.
        myHelper.UpdateIssueOccurrence(issueId, occurrence, max, occurrence, stackTrace);
        OnExistingIssue.Fire(new SessionIssue<TIssuePayload, TOccurrencePayload>(session.Id, issueId, suspicion.IssueType,
          stackTrace, suspicion.IssuePayload, occurrence, max, occurrence));
        // Stops at the first equal issue, so later candidates under the same hash are left as they
        // are.
        return;
      }

      // A new issue has one occurrence, so that occurrence is last, max and last over threshold at
      // once.
      var newIssueId = myHelper.CreateIssue(matchData, occurrence, occurrence, occurrence);
      OnNewIssue.Fire(new SessionIssue<TIssuePayload, TOccurrencePayload>(session.Id, newIssueId, suspicion.IssueType,
        stackTrace, suspicion.IssuePayload, occurrence, occurrence, occurrence));
    }

    public void RemoveIssue(IssueMatcherHash issueMatcherHash, IssueId issueId) => myHelper.RemoveIssue(issueMatcherHash, issueId);

    public bool PrefilterSuspicion(Suspicion suspicion, ISession session, bool overThreshold) => false;
  }
}
