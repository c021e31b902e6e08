/*
 * Wraps the suspicion cache and the issue storage for issue persistence. Stack traces go through
 * the cache, which returns the stored trace with its ID, and occurrence updates pass only IDs to
 * issue storage.
 */
using System;
using JetBrains.Util;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  using JetBrains.Annotations;

  // do not remove, used in Component model
  [UsedImplicitly]
  public class IssuePersistenceHelper
  {
    [NotNull] protected readonly ISuspicionCache SuspicionCache;
    [NotNull] protected readonly IIssueStorage IssueStorage;

    public IssuePersistenceHelper([NotNull] ISuspicionCache suspicionCache, [NotNull] IIssueStorage issueStorage)
    {
      SuspicionCache = suspicionCache ?? throw new ArgumentNullException(nameof(suspicionCache));
      IssueStorage = issueStorage ?? throw new ArgumentNullException(nameof(issueStorage));
    }

    public StackTrace PersistStackTrace(RuntimeStackTrace runtimeStackTrace, Session.Metadata.ISessionMetadata sessionMetadata)
    {
      return SuspicionCache.PersistStackTrace(runtimeStackTrace, sessionMetadata);
    }

    public void UpdateIssueOccurrence(IssueId issueId, Occurrence lastOccurrence, Occurrence maxOccurrence,
      Occurrence lastOccurrenceOverThreshold, StackTrace stacktrace)
    {
      // Only the IDs of the three occurrences and the stack trace reach storage; a null argument
      // fails here when its Id is read.
      IssueStorage.UpdateIssueOccurrence(issueId, lastOccurrence.Id, maxOccurrence.Id, lastOccurrenceOverThreshold.Id,
        stacktrace.Id);
    }
  }
}
