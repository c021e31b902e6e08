/*
 * Checks how CollectorParametersService turns the enabled inspections of a fixed settings stub
 * into an inspection list and collector flags for an attached session, a started session and a
 * child session.
 */
using System.Collections.Generic;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Processing.Impl;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class CollectorParametersTests
  {
    [Fact]
    public void SessionsCollectWhatTheEnabledInspectionsNeed()
    {
      // The eternal lifetime needs no termination, since the service lives only for this test.
      var service = new CollectorParametersService(Lifetime.Eternal, new Settings());

      // Allocations are not sampled under the debugger here; an attached process's earlier metadata comes from rundown.
      var attached = service.GetCollectorParameters(true, true, out var attachedInspections);
      // AllocationLoh is enabled but left out here, because EnableAllocationsUnderDebugging is
      // false.
      Assert.Equal(new[] { IssueType.SqlCommandCount }, attachedInspections);
      // The mask compares only the two flags in question and ignores any other flag the service
      // sets.
      Assert.Equal(CollectFlags.RundownMetadata, attached.Flags & (CollectFlags.RundownMetadata | CollectFlags.AllocationSampling));

      var started = service.GetCollectorParameters(false, false, out var startedInspections);
      // AllocationClosure is disabled in the settings, so it appears in neither list.
      Assert.Equal(new[] { IssueType.AllocationLoh, IssueType.SqlCommandCount }, startedInspections);
      Assert.Equal(CollectFlags.AllocationSampling, started.Flags & (CollectFlags.RundownMetadata | CollectFlags.AllocationSampling));

      var child = service.GetChildSessionCollectorParameters(started).Flags;
      // Since & binds tighter than |, this reads (flags & ~AllocationSampling) | IsChildSession:
      // the parent's flags with sampling removed and the child marker added.
      Assert.Equal(started.Flags & ~CollectFlags.AllocationSampling | CollectFlags.IsChildSession, child);
    }

    private class Settings : IEnableInspectionsSettings
    {
      /// <summary>
      /// Requested and enabled inspections are the same property here.
      /// </summary>
      public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections => EnabledInspections;
      public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; } =
        new ViewableProperty<IReadOnlyDictionary<IssueType, bool>>(new Dictionary<IssueType, bool>
          { [IssueType.AllocationClosure] = false, [IssueType.AllocationLoh] = true, [IssueType.SqlCommandCount] = true });
      public IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; } = new ViewableProperty<bool>(false);
      public void SetEnable(IssueType type, bool value) => throw new System.NotSupportedException();
    }
  }
}
