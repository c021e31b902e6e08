/*
 * Counts allocation ticks whose type name contains "<>c_", on any heap kind, and labels their
 * suspicions as closure allocations.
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
public class ClosureInspection : AllocationInspection
{
    public ClosureInspection(
        Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId, [NotNull] ICallTree callTree)
        : base(lifetime, dataEventsProvider, sessionId, callTree)
    {
    }

    /// <summary>
    /// TopSohInspection excludes the same names, so small-heap ticks of these types are reported
    /// only here.
    /// </summary>
    protected override bool IsMatched(AllocationTick allocationTick)
    {
        return allocationTick.TypeName.Contains("<>c_");
    }

    protected override IssueType Type => IssueType.AllocationClosure;
}
