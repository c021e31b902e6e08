/*
 * Fixed 32-byte payload stored with a SQL record-count issue occurrence, with its metric taken
 * from the largest record count.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model.Session;

namespace DPA.Core.Storage.Dal.Issues;

[StructLayout(LayoutKind.Explicit, Size = Size)]
public readonly struct SqlRecordCountDalOccurrencePayload : IDalOccurrencePayload
{
  public const int Size = 32;

  /// <summary>
  /// The parameter order differs from the field layout: actualThreshold is the last argument but
  /// sits at offset 16.
  /// </summary>
  public SqlRecordCountDalOccurrencePayload(long maxRecordCount, long totalRecordCount, int commandsCount, int commandsCountOverThreshold, long actualThreshold)
  {
    MaxRecordCount = maxRecordCount;
    TotalRecordCount = totalRecordCount;
    CommandsCount = commandsCount;
    CommandsCountOverThreshold = commandsCountOverThreshold;
    ActualThreshold = actualThreshold;
  }

  /// <summary>
  /// Offsets 0, 8 and 16 hold three longs, and 24 and 28 hold two ints, which together fill exactly
  /// the 32 bytes of Size.
  /// </summary>
  [FieldOffset(0)]
  public readonly long MaxRecordCount;
  [FieldOffset(8)]
  public readonly long TotalRecordCount;
  [FieldOffset(16)]
  public readonly long ActualThreshold;
  [FieldOffset(24)]
  public readonly int CommandsCount;
  [FieldOffset(28)]
  public readonly int CommandsCountOverThreshold;

  /// <summary>
  /// Only MaxRecordCount feeds the hash, so payloads that differ only in the other fields hash
  /// alike.
  /// </summary>
  public override int GetHashCode()
  {
    return MaxRecordCount.GetHashCode();
  }

  public long Metric => MaxRecordCount;
}
