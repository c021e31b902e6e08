// Stands in for the profiler libraries' key of a filter on the filters panel.
namespace JetBrains.DotTrace.Features.Filtration;

public sealed record ExpanderKey(string Name);
