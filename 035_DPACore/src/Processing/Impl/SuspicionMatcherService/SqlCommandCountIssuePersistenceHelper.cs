/*
 * Converts SQL command count payloads for the shared persistence base. The command text is kept in
 * the string storage and referenced by id, and the occurrence's total count is copied as is.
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
  public class SqlCommandCountIssuePersistenceHelper : IssuePersistenceHelper<SqlCommandTextIssuePayload, TotalCountOccurrencePayload,
    SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload>
  {
    /// <summary>
    /// Shared text store; the stored issue payload holds only an id into it.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    public SqlCommandCountIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<SqlCommandTextDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<TotalCountDalOccurrencePayload>> occurrences, IStringStorage stringStorage, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// PersistString yields the stored string, and only its Id fits in the unmanaged payload.
    /// FromDal below loads the text back by that id.
    /// </summary>
    protected override SqlCommandTextDalIssuePayload ToDal(SqlCommandTextIssuePayload payload) =>
      new SqlCommandTextDalIssuePayload(myStringStorage.PersistString(payload.CommandText).Id);

    protected override SqlCommandTextIssuePayload FromDal(SqlCommandTextDalIssuePayload payload) =>
      new SqlCommandTextIssuePayload(myStringStorage.LoadString(payload.CommandText));

    /// <summary>
    /// The total count passes through unchanged in both directions.
    /// </summary>
    protected override TotalCountDalOccurrencePayload ToDal(TotalCountOccurrencePayload payload) =>
      new TotalCountDalOccurrencePayload(payload.TotalCount);

    protected override TotalCountOccurrencePayload FromDal(TotalCountDalOccurrencePayload payload) =>
      new TotalCountOccurrencePayload(payload.TotalCount);
  }
}
