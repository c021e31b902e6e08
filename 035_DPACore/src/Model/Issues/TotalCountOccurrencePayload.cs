/*
 * Stores a single total count for an occurrence and exposes that count unchanged as its Metric.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct TotalCountOccurrencePayload : IOccurrencePayload
  {
    public TotalCountOccurrencePayload(long totalCount)
    {
      TotalCount = totalCount;
    }

    public long TotalCount { get; }

    public long Metric => TotalCount;
  }
}
