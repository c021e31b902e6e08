/*
 * Immutable value record for one allocation event; its AllocationKind field is matched against the
 * two constants below.
 */
namespace DPA.Core.DataCollector.Dal.Clr;

public readonly record struct AllocationTick(ushort ClrInstanceId, long AllocationAmount, uint AllocationKind, ulong TypeID, string TypeName)
{
    public const uint SohAllocationKind = 0;
    public const uint LohAllocationKind = 1;
}
