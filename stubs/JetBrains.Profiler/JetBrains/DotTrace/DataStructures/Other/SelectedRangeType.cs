// Stands in for the profiler libraries' kind of time range a snapshot view is filtered by.
namespace JetBrains.DotTrace.DataStructures.Other;

public enum SelectedRangeType
{
  None,
  Selected
}
