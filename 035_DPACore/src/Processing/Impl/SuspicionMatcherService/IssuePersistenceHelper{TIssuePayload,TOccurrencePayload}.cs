/*
 * Subclasses supply only the four payload conversions; everything else is shared. CreateIssue
 * writes the converted payload first, which yields the IssueId. It then indexes that id under the
 * matcher hash and writes the issue record, which points at three occurrences that are already
 * persisted. LoadIssue follows the same links back. Stack traces and sessions go through the
 * suspicion cache, and issue records through the issue storage, both reached through the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl;
using JetBrains.Annotations;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// Stores the issues and occurrences of one issue type: the issue payload in the type's payload storage under
  /// its matcher hash, the occurrences in the type's occurrence storage, the rest in the issue storage. The
  /// per-type helpers only convert payloads to their stored form and back.
  /// </summary>
  public abstract class IssuePersistenceHelper<TIssuePayload, TOccurrencePayload, TDalIssuePayload, TDalOccurrencePayload>
    : IssuePersistenceHelper, IIssuePersistenceHelper<TIssuePayload, TOccurrencePayload>
    where TIssuePayload : IIssuePayload<TIssuePayload>
    where TOccurrencePayload : IOccurrencePayload
    where TDalIssuePayload : unmanaged
    where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload
  {
    /// <summary>
    /// Per-type storage of issue payloads. It also hands out IssueIds and keeps the index from
    /// matcher hash to issue ids.
    /// </summary>
    private readonly IIssuePayloadStorage<TDalIssuePayload> myPayloads;
    private readonly IOccurrenceStorage<DalOccurrence<TDalOccurrencePayload>> myOccurrences;

    protected IssuePersistenceHelper([NotNull] ISuspicionCache suspicionCache, [NotNull] IIssueStorage issueStorage,
      [NotNull] IIssuePayloadStorage<TDalIssuePayload> payloads,
      [NotNull] IOccurrenceStorage<DalOccurrence<TDalOccurrencePayload>> occurrences, IssueType issueType)
      : base(suspicionCache, issueStorage)
    {
      myPayloads = payloads;
      myOccurrences = occurrences;
      IssueType = issueType;
    }

    /// <summary>
    /// The issue payload conversions may write elsewhere: the text-carrying subclasses persist
    /// strings in ToDal and look them up again in FromDal.
    /// </summary>
    protected abstract TDalIssuePayload ToDal(TIssuePayload payload);
    protected abstract TIssuePayload FromDal(TDalIssuePayload payload);
    protected abstract TDalOccurrencePayload ToDal(TOccurrencePayload payload);
    protected abstract TOccurrencePayload FromDal(TDalOccurrencePayload payload);

    public IssueType IssueType { get; }

    /// <summary>
    /// The issue record is read first because it holds the ids of the last, max and
    /// last-over-threshold occurrences and of the stack trace.
    /// </summary>
    public Issue LoadIssue(IssueId issueId)
    {
      var dalIssue = IssueStorage.GetIssue(issueId);
      return new Issue<TIssuePayload, TOccurrencePayload>(issueId, dalIssue.Type, FromDal(myPayloads.GetIssuePayload(issueId)),
        LoadOccurrence(dalIssue.LastOccurrenceId), LoadOccurrence(dalIssue.MaxOccurrenceId),
        LoadOccurrence(dalIssue.LastOccurrenceOverThresholdId), SuspicionCache.GetStackTrace(dalIssue.StackTraceId));
    }

    /// <summary>
    /// Skips FromDal and returns the stored base occurrence together with the metric of its stored
    /// payload.
    /// </summary>
    public Tuple<DalBaseOccurrence, long> LoadDalOccurrence(OccurrenceId occurrenceId)
    {
      var occurrence = myOccurrences.Occurrences.Load(occurrenceId);
      return Tuple.Create(occurrence.BaseOccurrence, occurrence.Payload.Metric);
    }

    public IEnumerator<IssueId> GetIssuesEnumerator() => myPayloads.GetIssuesPayloadEnumerator();

    public void CleanUpOccurrences(HashSet<OccurrenceId> aliveOccurrences) => myOccurrences.CleanUp(aliveOccurrences);

    /// <summary>
    /// Removes the hash entry, the payload and the record, so GetDalIssues stops returning this id.
    /// Its occurrences are left to RemoveOccurrence and CleanUpOccurrences.
    /// </summary>
    public void RemoveIssue(IssueMatcherHash hash, IssueId issueId)
    {
      myPayloads.RemoveIssueHash(hash, issueId);
      myPayloads.RemoveIssuePayload(issueId);
      IssueStorage.RemoveIssue(issueId);
    }

    public void RemoveOccurrence(OccurrenceId occurrenceId) => myOccurrences.Occurrences.Remove(occurrenceId);

    /// <summary>
    /// Several issues can share a hash, so callers compare the full match data. The array is built
    /// eagerly, so callers can change storage while going through it.
    /// </summary>
    public KeyValuePair<IssueId, DalIssue>[] GetDalIssues(IssueMatcherHash hash) => myPayloads.GetIssuesByHash(hash)
      .Select(id => new KeyValuePair<IssueId, DalIssue>(id, IssueStorage.GetIssue(id))).ToArray();

    public IssueMatchData<TIssuePayload> LoadIssueMatchingData(IssueId issueId, DalIssue dalIssue) =>
      new IssueMatchData<TIssuePayload>(FromDal(myPayloads.GetIssuePayload(issueId)), SuspicionCache.GetStackTrace(dalIssue.StackTraceId))
        { IssueId = issueId };

    /// <summary>
    /// The three occurrences must already be persisted, because only their ids are written. For a
    /// new issue, the matcher passes one occurrence for all three.
    /// </summary>
    public IssueId CreateIssue(IssueMatchData<TIssuePayload> issueMatchingData, Occurrence<TOccurrencePayload> lastOccurrence,
      Occurrence<TOccurrencePayload> maxOccurrence, Occurrence<TOccurrencePayload> lastOccurrenceOverThreshold)
    {
      var issueId = myPayloads.CreateIssuePayload(ToDal(issueMatchingData.IssuePayload));
      myPayloads.CreateIssueHash(issueId, issueMatchingData.IssueMatcherHash);
      IssueStorage.CreateIssue(issueId, new DalIssue(IssueType, issueMatchingData.StackTrace.Id, lastOccurrence.Id,
        maxOccurrence.Id, lastOccurrenceOverThreshold.Id));
      return issueId;
    }

    /// <summary>
    /// The session is persisted first so the stored occurrence can refer to its id. The result
    /// carries the new occurrence id and the persisted session.
    /// </summary>
    public Occurrence<TOccurrencePayload> PersistOccurrence(Occurrence<TOccurrencePayload> occurrence)
    {
      var sessionInfo = SuspicionCache.PersistSession(occurrence.SessionInfo);
      var id = myOccurrences.Occurrences.Persist(new DalOccurrence<TDalOccurrencePayload>(sessionInfo.Id, ToDal(occurrence.Payload)));
      return new Occurrence<TOccurrencePayload>(id, occurrence.Payload, sessionInfo);
    }

    public Occurrence<TOccurrencePayload> LoadOccurrence(OccurrenceId occurrenceId)
    {
      var occurrence = myOccurrences.Occurrences.Load(occurrenceId);
      return new Occurrence<TOccurrencePayload>(occurrenceId, FromDal(occurrence.Payload),
        SuspicionCache.GetSession(occurrence.BaseOccurrence.SessionId));
    }
  }
}
