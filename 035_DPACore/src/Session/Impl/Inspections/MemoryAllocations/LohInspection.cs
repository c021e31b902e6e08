/*
 * Counts only allocation ticks marked as large object heap allocations and reports them as LOH
 * allocation suspicions.
 */
using System;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.MemoryAllocations;

[UsedImplicitly]
public class LohInspection : AllocationInspection
{
    public LohInspection(
        Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId, [NotNull] ICallTree callTree)
        : base(lifetime, dataEventsProvider, sessionId, callTree)
    {
    }

    /// <summary>
    /// The tick's kind is compared with the enum value cast to uint. Type names are not checked, so
    /// types that ClosureInspection matches are counted here as well.
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick)
    {
        return allocationTick.AllocationKind == (uint)AllocationKind.LargeObjectHeap;
    }

    protected override IssueType Type => IssueType.AllocationLoh;
}
