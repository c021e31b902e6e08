/*
 * Holds the visible timeline range as a ModelRangeDouble, set at first to the full range of the
 * log storage.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Transforms;
using JetBrains.DotTrace.DataStructures.Other.Viewports;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot.ComponentState;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline.Viewports;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features.Timeline
{
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderVisibleRangeSelections : DataControllerContainer<ModelRangeDouble>, IVisibleRangeContainer,
    IHideImplementation<VisibleRangeContainer>
  {
    /// <summary>
    /// The log storage range is read once, here, and converted to double to give the starting
    /// value.
    /// </summary>
    public RiderVisibleRangeSelections(IDataContainer<JetBrains.Common.Timeline.EventLog.Interface.ILogStorage> logStorage) : base(logStorage.Data.Range.CastToModelDouble())
    {
    }
  }
}
