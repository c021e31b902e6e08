// Stands in for the profiler libraries' way a filter presents its values.
namespace JetBrains.DotTrace.Features.Filtration;

public enum FilterPresentationMode
{
  Default,
  Compact
}
