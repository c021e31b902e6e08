/*
 * Immutable value record of generation 0–2, LOH and POH sizes per ClrInstanceId.
 */
namespace DPA.Core.DataCollector.Dal.Clr;

public readonly record struct GcHeapStat(ushort ClrInstanceId, ulong Gen0Size, ulong Gen1Size, ulong Gen2Size, ulong LohSize, ulong PohSize);
