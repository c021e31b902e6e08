/*
 * Fits issue types without issue data into the shared persistence base. The issue payload converts
 * to default values, and occurrences reuse the duration conversion.
 */
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Dal.Issues;
using DPA.Core.Storage.Impl;
using JetBrains.Annotations;

namespace DPA.Core.Processing.Impl.SuspicionMatcherService
{
  /// <summary>
  /// For the issue types whose issues carry no data of their own: only each occurrence's durations are stored.
  /// </summary>
  [UsedImplicitly]
  public class EmptyIssuePersistenceHelper : IssuePersistenceHelper<EmptyIssuePayload, DurationOccurrencePayload,
    EmptyDalIssuePayload, DurationDalOccurrencePayload>
  {
    /// <summary>
    /// Needs no string storage, unlike the helpers whose payloads carry text.
    /// </summary>
    public EmptyIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<EmptyDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<DurationDalOccurrencePayload>> occurrences, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
    }

    /// <summary>
    /// Both directions return default values, since there is no issue data to carry. A payload is
    /// still written for each issue, because CreateIssuePayload in the base is what hands out the
    /// IssueId.
    /// </summary>
    protected override EmptyDalIssuePayload ToDal(EmptyIssuePayload payload) => default;

    protected override EmptyIssuePayload FromDal(EmptyDalIssuePayload payload) => default;

    /// <summary>
    /// Durations go through DurationDal as ticks.
    /// </summary>
    protected override DurationDalOccurrencePayload ToDal(DurationOccurrencePayload payload) => DurationDal.ToDal(payload);

    protected override DurationOccurrencePayload FromDal(DurationDalOccurrencePayload payload) => DurationDal.FromDal(payload);
  }
}
