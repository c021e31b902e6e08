// Stands in for the profiler libraries' group of filters of which one is chosen.
using System.Collections.Generic;

namespace JetBrains.DotTrace.DataStructures.Filters;

public class FilterRadioGroup
{
  // The names of the group's filters, the default first.
  public IReadOnlyList<string> Subjects { get; init; } = new string[0];
}
