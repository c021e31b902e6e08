// Stands in for the profiler libraries' snapshot component that holds the filter group choosing what a snapshot view analyses.
using JetBrains.DotTrace.DataStructures.Filters;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;

public interface IAnalysisSubjectContainer
{
  FilterRadioGroup AnalysisSubjectGroup { get; }
}
