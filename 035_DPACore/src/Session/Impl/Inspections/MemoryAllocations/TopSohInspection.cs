/*
 * Counts small object heap allocation ticks, except those whose type name contains "<>c_", and
 * reports them as top SOH allocation suspicions.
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
public class TopSohInspection : AllocationInspection
{
    public TopSohInspection(
        Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId, [NotNull] ICallTree callTree)
        : base(lifetime, dataEventsProvider, sessionId, callTree)
    {
    }

    /// <summary>
    /// The name exclusion leaves those ticks to ClosureInspection, so one small-heap tick is not
    /// reported by both.
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick)
    {
        return allocationTick.AllocationKind == (uint)AllocationKind.SmallObjectHeap &&
               !allocationTick.TypeName.Contains("<>c_");
    }

    protected override IssueType Type => IssueType.AllocationTopSoh;
}
