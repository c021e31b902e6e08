/*
 * Stores the timeline selection as a nullable ModelRange that starts as null, meaning nothing is
 * selected.
 */
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Transforms;
using JetBrains.DotTrace.DataStructures.Other.Selection;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.TimeRange;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot.ComponentState;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot;
using JetBrains.Application.Parts;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features.Timeline
{
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderSelectedRangeContainer : DataControllerContainer<ModelRange?>, ISelectedRangeContainer,
    IHideImplementation<SelectedRangeContainer>
  {
    /// <summary>
    /// Computed from the same provider that holds the range, so it changes whenever the range
    /// changes.
    /// </summary>
    public IDataProvider<bool> HasSelectedRange { get; }

    public RiderSelectedRangeContainer() : base(null)
    {
      // Becomes true when a range is set and false again when the range is cleared back to null.
      HasSelectedRange = Provider.IsNotNull();
    }
  }
}
