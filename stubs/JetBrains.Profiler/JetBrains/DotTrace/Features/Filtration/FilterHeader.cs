// Stands in for the profiler libraries' header of a filter: its name, the name of its values and its tooltip.
namespace JetBrains.DotTrace.Features.Filtration;

public sealed record FilterHeader(string Text, string PluralText, string Tooltip);
