using System.Runtime.InteropServices;
using DPA.Core.Model.Session;

namespace DPA.Core.Storage.Dal.Issues;

/// <summary>
/// One long at offset 0: the total amount allocated.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct AllocationDalOccurrencePayload : IDalOccurrencePayload
{
  public const int Size = 8;

  public AllocationDalOccurrencePayload(long totalAmount)
  {
    TotalAmount = totalAmount;
  }

  [FieldOffset(0)]
  public readonly long TotalAmount;

  public long Metric => TotalAmount;
}
