/*
 * Stores SQL connection count issues. The connection string goes into the string storage and the
 * issue payload keeps its id, while each occurrence keeps its total count as is.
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
  public class SqlConnectionCountIssuePersistenceHelper : IssuePersistenceHelper<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload,
    SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload>
  {
    /// <summary>
    /// Holds connection strings; stored payloads carry only ids into it.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    public SqlConnectionCountIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<SqlConnectionStringDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<TotalCountDalOccurrencePayload>> occurrences, IStringStorage stringStorage, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// The whole connection string is persisted as text, and only its id enters the unmanaged
    /// payload. FromDal loads the string back by that id.
    /// </summary>
    protected override SqlConnectionStringDalIssuePayload ToDal(SqlConnectionStringIssuePayload payload) =>
      new SqlConnectionStringDalIssuePayload(myStringStorage.PersistString(payload.ConnectionString).Id);

    protected override SqlConnectionStringIssuePayload FromDal(SqlConnectionStringDalIssuePayload payload) =>
      new SqlConnectionStringIssuePayload(myStringStorage.LoadString(payload.ConnectionString));

    /// <summary>
    /// The occurrence uses the same count form as command count issues: the total count is copied
    /// both ways.
    /// </summary>
    protected override TotalCountDalOccurrencePayload ToDal(TotalCountOccurrencePayload payload) =>
      new TotalCountDalOccurrencePayload(payload.TotalCount);

    protected override TotalCountOccurrencePayload FromDal(TotalCountDalOccurrencePayload payload) =>
      new TotalCountOccurrencePayload(payload.TotalCount);
  }
}
