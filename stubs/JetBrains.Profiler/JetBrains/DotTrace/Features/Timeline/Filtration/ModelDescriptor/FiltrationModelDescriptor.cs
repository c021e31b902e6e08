// Stands in for the profiler libraries' description of a timeline snapshot's filters.
using JetBrains.DotTrace.DataStructures.Filters;

namespace JetBrains.DotTrace.Features.Timeline.Filtration.ModelDescriptor;

public class FiltrationModelDescriptor
{
  public FilterRadioGroup AnalysisSubjectGroup { get; } = new();
}
