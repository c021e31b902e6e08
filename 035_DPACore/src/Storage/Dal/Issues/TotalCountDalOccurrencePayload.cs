/*
 * Fixed 8-byte payload holding a single total count, which also serves as its metric and hash.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model.Session;

namespace DPA.Core.Storage.Dal.Issues;

[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct TotalCountDalOccurrencePayload : IDalOccurrencePayload
{
  public TotalCountDalOccurrencePayload(long totalCount)
  {
    TotalCount = totalCount;
  }

  [FieldOffset(0)]
  public readonly long TotalCount;
  
  public override int GetHashCode()
  {
    return TotalCount.GetHashCode();
  }

  public long Metric => TotalCount;
  
  public const int Size = 8;
}
