/*
 * Records the total amount allocated for one occurrence and reports that same amount as its
 * Metric.
 */
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct AllocationOccurrencePayload : IOccurrencePayload
  {
    public AllocationOccurrencePayload(long totalAmount)
    {
      TotalAmount = totalAmount;
    }

    public long TotalAmount { get; }

    public long Metric => TotalAmount;
  }
}
