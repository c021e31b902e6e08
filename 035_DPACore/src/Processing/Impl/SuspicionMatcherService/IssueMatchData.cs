/*
 * Carries the data used to decide whether a newly seen issue matches a known one: a stack trace,
 * an issue payload and a hash precomputed from both. The comparer treats two items as equal when
 * the left item has a non-empty issue ID that the right one shares. Otherwise they are equal when
 * their payloads are equal and their stack traces compare equal. It hashes by the stored hash.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  public class IssueMatchData
  {
    /// <summary>
    /// Settable so an ID can be attached after creation; while the left item's ID is empty,
    /// matching falls back to payload and stack trace.
    /// </summary>
    public IssueId IssueId { get; set; }
    [NotNull] public StackTrace StackTrace { get; }
    [NotNull] public IssueMatcherHash IssueMatcherHash { get; }

    public IssueMatchData([NotNull] StackTrace stackTrace, [NotNull] IssueMatcherHash issueMatcherHash)
    {
      StackTrace = stackTrace;
      IssueMatcherHash = issueMatcherHash;
    }
  }

  public class IssueMatchData<TIssuePayload> : IssueMatchData where TIssuePayload : IIssuePayload<TIssuePayload>
  {
    [NotNull]
    public TIssuePayload IssuePayload { get; }

    public IssueMatchData([NotNull] TIssuePayload issuePayload, [NotNull] StackTrace stackTrace)
      : this(issuePayload, stackTrace, IssueMatchingDataComparer<TIssuePayload>.GetMatcherHash(issuePayload, stackTrace))
    {
    }

    public IssueMatchData([NotNull] TIssuePayload issuePayload, [NotNull] StackTrace stackTrace, [NotNull] IssueMatcherHash issueMatcherHash)
      : base(stackTrace, issueMatcherHash)
    {
      IssuePayload = issuePayload;
    }
  }

  internal class IssueMatchingDataComparer<TIssuePayload> : IEqualityComparer<IssueMatchData<TIssuePayload>> where TIssuePayload : IIssuePayload<TIssuePayload>
  {
    public static IssueMatchingDataComparer<TIssuePayload> Instance = new IssueMatchingDataComparer<TIssuePayload>();

    public bool Equals(IssueMatchData<TIssuePayload> l, IssueMatchData<TIssuePayload> r)
    {
      if (!l.IssueId.IsEmpty && l.IssueId == r.IssueId)
        return true;

      if (!l.IssuePayload.Equals(r.IssuePayload))
        return false;

      return StackTraceComparer.Instance.Equals(l.StackTrace, r.StackTrace);
    }

    public static IssueMatcherHash GetMatcherHash(TIssuePayload issuePayload, [NotNull] StackTrace stackTrace)
    {
      // Combines the payload's own hash with the stack trace comparer's matcher hash, so both
      // parts feed the value returned by GetHashCode.
      return new IssueMatcherHash(HashEx.AddHash(issuePayload.GetHashCode(), StackTraceComparer.GetMatcherHash(stackTrace)));
    }

    public int GetHashCode(IssueMatchData<TIssuePayload> issueMatchData)
    {
      return issueMatchData.IssueMatcherHash.GetHashCode();
    }
  }
}
