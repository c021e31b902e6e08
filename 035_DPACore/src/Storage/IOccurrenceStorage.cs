/*
 * Splits occurrence storage in two: a non-generic CleanUp that takes the set of alive occurrence
 * ids, and a generic part that exposes occurrences by OccurrenceId.
 */
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;

namespace DPA.Core.Storage
{
  public interface IOccurrenceStorage
  {
    void CleanUp(HashSet<OccurrenceId> aliveOccurrences);
  }

  public interface IOccurrenceStorage<TDalOccurrence> : IOccurrenceStorage
  {
    IEntityStorage<OccurrenceId, TDalOccurrence> Occurrences { get; }
    void LogStatistics();
  }

}
