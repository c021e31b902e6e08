/*
 * Gives the shared analysis-subject container the timeline snapshot's analysis-subject radio
 * group, taken from the filtration model descriptor.
 */
using JetBrains.Common.Util;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common;
using JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;
using JetBrains.DotTrace.Features.Timeline.Filtration.ModelDescriptor;
using JetBrains.DotTrace.DataStructures.Snapshot;

namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents.Timeline;

[SnapshotComponent]
public class TimelineAnalysisSubjectContainer : AnalysisSubjectContainer
{
  public TimelineAnalysisSubjectContainer(IDataContainer<FiltrationModelDescriptor> descriptorContainer)
  {
    // Read once at construction; the property has no setter, so a later change to the container's
    // Data is not picked up.
    AnalysisSubjectGroup = descriptorContainer.Data.AnalysisSubjectGroup;
  }

  public override JetBrains.DotTrace.DataStructures.Filters.FilterRadioGroup AnalysisSubjectGroup { get; }
}
