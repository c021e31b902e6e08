namespace DPA.Core.DataCollector.Dal.Clr;

/// <summary>
/// The heap an allocation tick reports, as the runtime numbers it in the tick's AllocationKind.
/// </summary>
public enum AllocationKind : uint
{
  SmallObjectHeap = AllocationTick.SohAllocationKind,
  LargeObjectHeap = AllocationTick.LohAllocationKind
}
