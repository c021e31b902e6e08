/*
 * Stores the occurrences of one issue type, each a session plus a fixed-size payload, in an entity
 * map named after the issue type, with ids from the generator's NextSuspicionId. CleanUp takes the
 * set of occurrence ids still in use and drops all the others.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// Occurrences of one issue type, in a map of their own.
  /// </summary>
  [UsedImplicitly]
  public class OccurrenceStorage<TDalOccurrencePayload> : IOccurrenceStorage<DalOccurrence<TDalOccurrencePayload>>
    where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<OccurrenceStorage<TDalOccurrencePayload>>();
    private readonly IssueType myIssueType;

    public OccurrenceStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator, IssueType issueType)
    {
      myIssueType = issueType;
      Occurrences = new EntityStorage<OccurrenceId, DalOccurrence<TDalOccurrencePayload>>(storageScope,
        "Occurrences" + issueType, OccurrenceId.UnsafeMarshaller,
        DalMarshallers.Unmanaged<DalOccurrence<TDalOccurrencePayload>>(), idGenerator.NextSuspicionId);
    }

    public IEntityStorage<OccurrenceId, DalOccurrence<TDalOccurrencePayload>> Occurrences { get; }

    public void CleanUp(HashSet<OccurrenceId> aliveOccurrences)
    {
      // The predicate marks every id not in aliveOccurrences for removal. The enumerator does its
      // removing as it is walked, so the empty loop only drives it to the end, and the using
      // statement disposes it afterwards.
      using var enumerator = Occurrences.GetCleaningEnumerator(id => !aliveOccurrences.Contains(id));
      while (enumerator.MoveNext())
      {
      }
    }

    public void LogStatistics() => ourLogger.Info($"{myIssueType} occurrences: {Occurrences.Count}");
  }
}
