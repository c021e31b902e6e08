/*
 * Stores SQL record count issues. As with the other command helpers, the command text goes through
 * the string storage by id, and the occurrence's record statistics are copied field for field.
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
  public class SqlRecordCountIssuePersistenceHelper : IssuePersistenceHelper<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload,
    SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload>
  {
    /// <summary>
    /// Text store behind the command text ids.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    public SqlRecordCountIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<SqlCommandTextDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<SqlRecordCountDalOccurrencePayload>> occurrences, IStringStorage stringStorage, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// Only the id of the persisted text goes into the unmanaged payload; FromDal looks the text up
    /// again.
    /// </summary>
    protected override SqlCommandTextDalIssuePayload ToDal(SqlCommandTextIssuePayload payload) =>
      new SqlCommandTextDalIssuePayload(myStringStorage.PersistString(payload.CommandText).Id);

    protected override SqlCommandTextIssuePayload FromDal(SqlCommandTextDalIssuePayload payload) =>
      new SqlCommandTextIssuePayload(myStringStorage.LoadString(payload.CommandText));

    /// <summary>
    /// The five values pass in the same order in both directions. A field added to the occurrence
    /// payload must be added to both calls and to the stored payload.
    /// </summary>
    protected override SqlRecordCountDalOccurrencePayload ToDal(SqlRecordCountOccurrencePayload payload) =>
      new SqlRecordCountDalOccurrencePayload(payload.MaxRecordCount, payload.TotalRecordCount, payload.CommandsCount,
        payload.CommandsCountOverThreshold, payload.ActualThreshold);

    protected override SqlRecordCountOccurrencePayload FromDal(SqlRecordCountDalOccurrencePayload payload) =>
      new SqlRecordCountOccurrencePayload(payload.MaxRecordCount, payload.TotalRecordCount, payload.CommandsCount,
        payload.CommandsCountOverThreshold, payload.ActualThreshold);
  }
}
