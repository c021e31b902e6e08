/*
 * Keeps one current version of each issue, merged across profiling sessions, and publishes them
 * through an observable dictionary. Issues come in either from the archive on load or as live
 * session reports. A live report replaces the stored version only when it comes from a newer
 * session id, and it pulls an archived copy back out of the archive. When a session finishes,
 * every issue last reported by it is pushed to the archive and marked archived. Issues leave when
 * the archive reports them outdated, which is accepted only for archived ones, or when
 * OutdateIssue is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Storage;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public class Merger : IMerger
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<Merger>();

    private readonly IIssuesArchive myIssuesArchive;
    [NotNull] private readonly IIssueStorage myIssueStorage;

    private readonly DictionaryEvents<IssueId, Issue> myActualIssues;
    /// <summary>
    /// Per-issue bookkeeping kept in step with myActualIssues: each method that adds or removes an
    /// id here does the same there.
    /// </summary>
    private readonly Dictionary<IssueId, MergedIssue> myIssues = new Dictionary<IssueId, MergedIssue>();

    public Merger(Lifetime lifetime, [NotNull] IIssuesArchive issuesArchive, [NotNull] IIssueStorage issusStorage)
    {
      myIssuesArchive = issuesArchive ?? throw new ArgumentNullException(nameof(issuesArchive));
      myIssueStorage = issusStorage ?? throw new ArgumentNullException(nameof(issusStorage));
      myActualIssues = new DictionaryEvents<IssueId, Issue>("Merger.myActualIssues");

      issuesArchive.OnIssueOutdated.Advise(lifetime, OnIssueOutdated);
    }

    private void OnIssueOutdated(IssueId issueId)
    {
      ourLogger.Trace("On issue outdated {0}", issueId);

      // An outdated notice for an id never seen, or for an issue that is still live, throws rather
      // than being ignored.
      if (!myIssues.TryGetValue(issueId, out var mergedIssue))
        throw new ApplicationException(string.Format("unknown issue:{0} outdated", issueId));

      if (!mergedIssue.IsArchived)
      {
        throw new ApplicationException(string.Format("Active issue:{0} outdated", issueId));
      }

      myIssues.Remove(mergedIssue.Issue.IssueId);
      myActualIssues.Remove(mergedIssue.Issue.IssueId);
    }

    public void AddArchivedIssue(Issue issue)
    {
      var sessionId = issue.LastOccurrence.SessionInfo.Id;

      ourLogger.Trace("On loaded active issue {0} from session {1}", issue.IssueId, sessionId);
      // Dictionary.Add throws on a duplicate id, so each archived issue must be added once and
      // before any live report for it.
      myIssues.Add(issue.IssueId, new MergedIssue {SessionId = sessionId, Issue = issue, IsArchived = true});

      myActualIssues.Add(issue.IssueId, issue);
    }

    public void OutdateIssue(IssueId issueId)
    {
      // Unknown ids are ignored; an archived issue is also removed from the archive before it is
      // dropped here.
      if (!myIssues.TryGetValue(issueId, out var mergedIssue))
        return;

      if (mergedIssue.IsArchived)
        myIssuesArchive.RemoveIssue(mergedIssue.Issue.IssueId);

      myIssues.Remove(issueId);
      myActualIssues.RemoveIfExist(mergedIssue.Issue.IssueId);
    }

    public void AddIssue(SessionIssue matchedIssue)
    {
      if (!myIssues.TryGetValue(matchedIssue.IssueId, out var mergedIssue))
      {
        // For a first-seen issue whose max or over-threshold occurrence differs from its last
        // occurrence, the occurrences are reset and the new ids are written to storage before the
        // issue is published.
        if (matchedIssue.MaxOccurrence.Id != matchedIssue.LastOccurrence.Id ||
            matchedIssue.LastOccurrenceOverThreshold.Id != matchedIssue.LastOccurrence.Id)
        {
          matchedIssue = matchedIssue.GetIssueWithOccurrenceReset();
          myIssueStorage.UpdateIssueOccurrence(matchedIssue.IssueId,
            matchedIssue.LastOccurrence.Id, matchedIssue.MaxOccurrence.Id,
            matchedIssue.LastOccurrenceOverThreshold.Id, matchedIssue.StackTrace.Id);
        }

        ourLogger.Trace("On new active issue {0} from session {1}", matchedIssue.IssueId, matchedIssue.SessionId);

        var issue = matchedIssue.ToIssue();
        myIssues.Add(matchedIssue.IssueId, new MergedIssue
        {
          SessionId = matchedIssue.SessionId,
          Issue = issue,
          IsArchived = false
        });

        myActualIssues.Add(issue.IssueId, issue);
        return;
      }

      // Only a strictly newer session updates the issue; a report from the same or an older
      // session leaves the stored version unchanged.
      if (matchedIssue.SessionId > mergedIssue.SessionId)
      {
        ourLogger.Trace("update issue {0}", matchedIssue.IssueId);
        // Once a newer session reports the issue, it is live again, so the archived copy is
        // removed and IsArchived is reset; it becomes true again only when that session
        // finishes.
        if (mergedIssue.IsArchived)
        {
          ourLogger.Trace("issue is archived, remove {0} from session {1}", matchedIssue.IssueId,
            matchedIssue.SessionId);

          myIssuesArchive.RemoveIssue(mergedIssue.Issue.IssueId);
          mergedIssue.IsArchived = false;
        }

        mergedIssue.SessionId = matchedIssue.SessionId;
        mergedIssue.Issue = mergedIssue.Issue.GetUpdated(matchedIssue.LastOccurrence, matchedIssue.MaxOccurrence,
          matchedIssue.LastOccurrenceOverThreshold, matchedIssue.StackTrace);

        // The published entry is removed and added again to replace its value.
        myActualIssues.RemoveIfExist(matchedIssue.IssueId);
        myActualIssues.Add(mergedIssue.Issue.IssueId, mergedIssue.Issue);
      }
      else
        ourLogger.Trace("ignore issue update {0} from session {1}", matchedIssue.IssueId, matchedIssue.SessionId);
    }

    public void OnSessionFinished(ISession session)
    {
      // The loop changes only fields of MergedIssue objects, not the dictionary itself, so the
      // enumeration stays valid.
      foreach (var (issueId, issue) in myIssues
        .Where(issue => issue.Value.SessionId == session.Id))
      {
        ourLogger.Trace("Archive issue {0} from session {1}", issueId, session.Id);
        myIssuesArchive.AddIssue(issue.Issue.ToSessionIssue(session.Id), session);
        issue.IsArchived = true;
      }
    }

    public IDictionaryEvents<IssueId, Issue> ActualIssues => myActualIssues;

    /// <summary>
    /// A class, so changes made through TryGetValue results or the finish loop update the stored
    /// entry in place.
    /// </summary>
    private class MergedIssue
    {
      public SessionId SessionId;
      public Issue Issue;
      public bool IsArchived;
    }
  }
}
