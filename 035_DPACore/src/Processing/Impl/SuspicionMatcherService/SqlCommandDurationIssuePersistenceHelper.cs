/*
 * Pairs command text, stored through the string storage by id, with duration occurrences converted
 * to ticks by DurationDal, for the shared persistence base.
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
  [UsedImplicitly]
  public class SqlCommandDurationIssuePersistenceHelper : IssuePersistenceHelper<SqlCommandTextIssuePayload, DurationOccurrencePayload,
    SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload>
  {
    /// <summary>
    /// Where command texts are kept; issue payloads refer to them by id.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    public SqlCommandDurationIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<SqlCommandTextDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<DurationDalOccurrencePayload>> occurrences, IStringStorage stringStorage, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// Handles text the same way as the command count helper, with the same stored payload type;
    /// only the occurrence form differs.
    /// </summary>
    protected override SqlCommandTextDalIssuePayload ToDal(SqlCommandTextIssuePayload payload) =>
      new SqlCommandTextDalIssuePayload(myStringStorage.PersistString(payload.CommandText).Id);

    protected override SqlCommandTextIssuePayload FromDal(SqlCommandTextDalIssuePayload payload) =>
      new SqlCommandTextIssuePayload(myStringStorage.LoadString(payload.CommandText));

    /// <summary>
    /// Durations become ticks here and become TimeSpans again in FromDal.
    /// </summary>
    protected override DurationDalOccurrencePayload ToDal(DurationOccurrencePayload payload) =>
      DurationDal.ToDal(payload);

    protected override DurationOccurrencePayload FromDal(DurationDalOccurrencePayload payload) =>
      DurationDal.FromDal(payload);
  }
}
