/*
 * Converts allocation issue and occurrence payloads to their fixed-size stored forms and back, for
 * the shared persistence base.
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
  public class AllocationIssuePersistenceHelper : IssuePersistenceHelper<AllocationIssuePayload, AllocationOccurrencePayload,
    AllocationDalIssuePayload, AllocationDalOccurrencePayload>
  {
    /// <summary>
    /// Holds the allocated type names, which the stored payload refers to by id.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    /// <summary>
    /// Takes one dependency beyond the base's arguments: the string storage for type names.
    /// </summary>
    public AllocationIssuePersistenceHelper(ISuspicionCache suspicionCache, IIssueStorage issueStorage,
      IIssuePayloadStorage<AllocationDalIssuePayload> payloads,
      IOccurrenceStorage<DalOccurrence<AllocationDalOccurrencePayload>> occurrences, IStringStorage stringStorage, IssueType issueType)
      : base(suspicionCache, issueStorage, payloads, occurrences, issueType)
    {
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// Persisting the name yields a stored string, and its id is all the unmanaged payload keeps.
    /// FromDal below reverses this through LoadString.
    /// </summary>
    protected override AllocationDalIssuePayload ToDal(AllocationIssuePayload payload) =>
      new AllocationDalIssuePayload(myStringStorage.PersistString(payload.AllocatedTypeName).Id);

    protected override AllocationIssuePayload FromDal(AllocationDalIssuePayload payload) =>
      new AllocationIssuePayload(myStringStorage.LoadString(payload.TypeName));

    /// <summary>
    /// The total amount is copied unchanged in both directions.
    /// </summary>
    protected override AllocationDalOccurrencePayload ToDal(AllocationOccurrencePayload payload) =>
      new AllocationDalOccurrencePayload(payload.TotalAmount);

    protected override AllocationOccurrencePayload FromDal(AllocationDalOccurrencePayload payload) =>
      new AllocationOccurrencePayload(payload.TotalAmount);
  }
}
